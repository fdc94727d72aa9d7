/*
 * Loads bitmap fonts and sprite strips when Start runs, then draws text and sprite frames with
 * Unity's immediate-mode GUI and can also build text as a textured mesh. InitializeFonts parses
 * each font's XML description into per-font parallel tables of character code, source x offset and
 * pixel width. InitializeSpriteStrips caches each strip's texture size and frame width. Drawing
 * looks up characters or frames in that cached data, works out a screen rectangle and passes it to
 * DrawCroppedImage, which shows only that slice of the texture. Start must run before any lookup
 * or draw, and the GUI draw methods are meant to be called from OnGUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tree node returned by XMLReader: children holds child nodes in an untyped ArrayList and
/// attributes maps attribute names to their raw string values.
/// </summary>
public class XMLNode
{
	public string tagName;
	public XMLNode parentNode;
	public ArrayList children;
	public Dictionary<string,string> attributes;
	
	public XMLNode()
	{
		tagName = "NONE";
		parentNode = null;
		children = new ArrayList();
		attributes = new Dictionary<string, string>();
	}
}

public class UIManagerScript : MonoBehaviour {
	
	public enum AlignmentHorizontal
	{
		LEFT,
		CENTER,
		RIGHT
	}
	
	public enum AlignmentVertical
	{
		TOP,
		CENTER,
		BOTTOM
	}
	
	/// <summary>
	/// Length of the working arrays DrawText fills per character, so DrawText can only lay out
	/// strings up to this many characters.
	/// </summary>
	public int maximumTextBuffer = 500;
	/// <summary>
	/// Cap on table entries per font; each code listed in a char tag's chars attribute and each tab
	/// or space code tag takes one entry.
	/// </summary>
	private int maximumFontChars = 200;
	public BitmapFont[] bitmapFont;
	public SpriteStrip[] spriteStrip;
	public ScreenSizeMapping[] screenSizeMapping;
	
	private int numFonts;
	private int[] fontHeight;
	private int[] fontWidth;
	private int[] fontNumChars;
	/// <summary>
	/// fontCharacterChar, fontCharacterOffsetX and fontCharacterWidth are parallel: entry j of a
	/// font maps a character code to its x offset in the font texture and its pixel width. An
	/// offset of -1 marks tab and space entries that advance the text but have no image.
	/// </summary>
	private int[][] fontCharacterChar;
	private int[][] fontCharacterOffsetX;
	private int[][] fontCharacterWidth;
	/// <summary>
	/// Extra pixels added after every character, read from the font tag's charSpacing attribute.
	/// </summary>
	private int[] fontKerning;
	
	private int numSpriteStrips;
	
	private int textWidth;
	private int textHeight;
	
	/// <summary>
	/// Scratch arrays overwritten on every DrawText call, indexed by character position in the
	/// string.
	/// </summary>
	private int[] characterOffsetX; 
	private int[] characterWidth; 
	private int[] characterPositionX;

	/// <summary>
	/// Scratch rectangles overwritten by each draw call.
	/// </summary>
	private Rect screenCrop;
	private Rect tempRect;
	
	void Start () 
	{
		InitializeFonts();
		InitializeSpriteStrips();
	}
	
	private void InitializeFonts()
	{
		// With no fonts, none of the tables or DrawText's working arrays are allocated.
		numFonts = bitmapFont.Length;
		
		if(numFonts > 0)
		{
			fontCharacterChar = new int[numFonts][];
			fontCharacterOffsetX = new int[numFonts][];
			fontCharacterWidth = new int[numFonts][];
			fontNumChars = new int[numFonts];
			fontHeight = new int[numFonts];
			fontWidth = new int[numFonts];
			fontKerning = new int[numFonts];
			
			// Determine X coordinate offsets for each character in font images
			for(int i = 0; i < numFonts; i++)
			{
				// Initialize data array for this font
				fontCharacterChar[i] = new int[maximumFontChars];
				fontCharacterOffsetX[i] = new int[maximumFontChars];
				fontCharacterWidth[i] = new int[maximumFontChars];
				
				// Record font image's height and width
				fontHeight[i] = bitmapFont[i].fontTexture.height;
				fontWidth[i] = bitmapFont[i].fontTexture.width;
				
				// Load up font description xml
				var xmlDescription = bitmapFont[i].fontDescription.ToString();
				XMLReader reader = new XMLReader();
				XMLNode xml = reader.read(xmlDescription);
				// The parsed tree is expected to hold a "?xml" node whose first "font" child
				// carries charSpacing and all char and code tags.
				XMLNode xmlHeader = reader.getChild(xml, "?xml", 0);
				XMLNode xmlFont = reader.getChild(xmlHeader, "font", 0);
				
				// Character spacing only occurs on this tag
				fontKerning[i] = int.Parse(xmlFont.attributes["charSpacing"]);

				fontNumChars[i] = 0;
				int charIndex = 0;
				while(true)
				{
					// Walks the char tags in order until getChild returns null or the table is
					// full.
					var xmlChar = reader.getChild(xmlFont, "char", charIndex);
					
					if(xmlChar != null && fontNumChars[i] < maximumFontChars)
					{	
						// Multiple characters may share an offset
						var strFontCharacterChars = xmlChar.attributes["chars"];
						// Splits on the comma character, so chars="65,66" adds two entries sharing
						// one x and width. An empty piece, as between two commas, is stored as
						// code 0.
						var strFontCharacterCharsSplit = strFontCharacterChars.Split(","[0]);
						
						for(int j = 0; j < strFontCharacterCharsSplit.Length; j++)
						{
							if((strFontCharacterCharsSplit[j]).Length == 0)
							{
								fontCharacterChar[i][fontNumChars[i]] = 0; 
							}
							else
							{
								fontCharacterChar[i][fontNumChars[i]] = int.Parse(strFontCharacterCharsSplit[j]);
							}
							fontCharacterOffsetX[i][fontNumChars[i]] = int.Parse(xmlChar.attributes["x"]);
							fontCharacterWidth[i][fontNumChars[i]] = int.Parse(xmlChar.attributes["width"]);
							fontNumChars[i]++;
							if(fontNumChars[i] == maximumFontChars)
							{
								Debug.Log("Maximum font characters reached.");
								// This break only leaves the inner loop; the while loop then stops
								// on its next pass because the table is full.
								break;
							}
						}

						charIndex++;
					}
					else
					{
						break;
					}
				}
				
				// Tabs and spaces are specified on the code tag
				charIndex = 0;
				while(true)
				{
					// Code tags of any type other than tab or space are skipped, but charIndex
					// still advances to the next one.
					var xmlCode = reader.getChild(xmlFont, "code", charIndex);
					if (xmlCode != null && fontNumChars[i] < maximumFontChars)
					{
						var type = xmlCode.attributes["type"];
						
						if(type.Equals("tab") || type.Equals("space"))
						{
							fontCharacterChar[i][fontNumChars[i]] = int.Parse(xmlCode.attributes["char"]);
							// Offset -1 keeps tabs and spaces from being drawn while their width
							// still moves later characters along.
							fontCharacterOffsetX[i][fontNumChars[i]] = -1;
							fontCharacterWidth[i][fontNumChars[i]] = int.Parse(xmlCode.attributes["width"]);
							fontNumChars[i]++;
							if(fontNumChars[i] == maximumFontChars)
							{
								Debug.Log("Maximum font characters reached.");
								break;
							}
						}
						
						charIndex++;
					}
					else
					{
						break;
					}
				}
			}
			
			// Allocate working arrays
			characterOffsetX = new int[maximumTextBuffer];
			characterWidth = new int[maximumTextBuffer]; 
			characterPositionX = new int[maximumTextBuffer];
		}
	}
	
	/// <summary>
	/// Strips without a texture keep their existing size fields. frameWidth uses integer division:
	/// a 256 pixel texture with 3 frames gives 85, so the last column is never shown.
	/// </summary>
	private void InitializeSpriteStrips()
	{
		numSpriteStrips = spriteStrip.Length;
		
		for(int i = 0; i < numSpriteStrips; i++)
		{
			if(spriteStrip[i].texture)
			{
				spriteStrip[i].textureWidth = spriteStrip[i].texture.width;
				spriteStrip[i].textureHeight = spriteStrip[i].texture.height;
				spriteStrip[i].frameWidth = spriteStrip[i].textureWidth / spriteStrip[i].numFrames;
			}
		}
	}
	
	/// <summary>
	/// Returns the first mapping whose name matches. Screens 480 pixels wide or less prefer HVGA,
	/// falling back to XGA if HVGA is null. Wider screens use XGA. If the chosen value is null, or
	/// no entry matches, the name is returned unchanged.
	/// </summary>
	private string GetScreenSizeMapping(string name)
	{
		for(int i = 0; i < screenSizeMapping.Length; i++)
		{
			if(screenSizeMapping[i].name.Equals(name))
			{
				if(Screen.width <= 480 && screenSizeMapping[i].HVGA != null)
				{
					return screenSizeMapping[i].HVGA;
				}
				else if(screenSizeMapping[i].XGA != null)
				{
					return screenSizeMapping[i].XGA;
				}
				break;
			}
		}
		
		return name;
	}
	
	/// <summary>
	/// Returns -1 when no font has the mapped name; the drawing methods index arrays with the font
	/// directly, so callers must check.
	/// </summary>
	public int GetFontIndex(string fontName)
	{
		// Check if this font name has a mapping for the current screen size
		var mappedName = GetScreenSizeMapping(fontName);
		
		for(int i = 0; i < numFonts; i++)
		{
			if(bitmapFont[i].name.Equals(mappedName))
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public int GetFontHeight(int font)
	{
		return fontHeight[font];
	}
	
	/// <summary>
	/// Works in two passes: the first lays out offsets, widths and positions per character, and the
	/// second draws each glyph in its own cropped rectangle. Positions follow position[i] =
	/// position[i-1] + width[i-1] + kerning. For example, widths 10 and 12 with kerning 2 give
	/// positions 0 and 12.
	/// </summary>
	public void DrawText(string text, int font, int x, int y, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Bail if string is empty
		var stringLength = text.Length;
		
		if(stringLength == 0)
		{
			return;
		}

		// Loop through each character and determine the offsetx, width and position x
		for(int i = 0; i < stringLength; i++)
		{
			// A character the font lacks has no width, so nothing of it shows.
			characterWidth[i] = 0;
			// Kerning is added even after characters the font lacks or that have zero width.
			characterPositionX[i] = i == 0?0:characterPositionX[i - 1] + characterWidth[i - 1] + fontKerning[font];
			for(int j = 0; j < fontNumChars[font]; j++)
			{
				if(fontCharacterChar[font][j] == text[i])
				{
					characterOffsetX[i] = fontCharacterOffsetX[font][j];
					characterWidth[i] = fontCharacterWidth[font][j];
					break;
				}
			}
		}
		
		// Grab the text's width and height
		textHeight = fontHeight[font];
		// Width runs to the right edge of the last glyph with no trailing kerning; in the example
		// above it is 12 + 12 = 24, so CENTER at x = 100 starts drawing at 88.
		textWidth = characterPositionX[stringLength - 1] + characterWidth[stringLength - 1];
		
		// Handle alignment
		if(alignmentHorizontal == AlignmentHorizontal.RIGHT)
		{
			x = x - textWidth;
		}
		else if(alignmentHorizontal == AlignmentHorizontal.CENTER)
		{
			x = x - textWidth / 2;
		}
		
		// GUI y grows downward, so BOTTOM moves the text up by its full height to end at y.
		if(alignmentVertical == AlignmentVertical.BOTTOM)
		{
			y = y - textHeight;
		}
		else if(alignmentVertical == AlignmentVertical.CENTER)
		{
			y = y - textHeight / 2;
		}
		
		// Loop through each character and draw 
		for(int i = 0; i < stringLength; i++)
		{
			// Tab and space entries (offset -1) only move later characters and draw nothing.
			if(characterOffsetX[i] >= 0)
			{
				screenCrop.x = x + characterPositionX[i];
				screenCrop.y = y;
				screenCrop.height = fontHeight[font];
				screenCrop.width = characterWidth[i];
				
				DrawCroppedImage(bitmapFont[font].fontTexture, screenCrop, characterOffsetX[i], 0, fontWidth[font], fontHeight[font]);
			}
		}
	}
	
	/// <summary>
	/// The group clips drawing to crop, and the full texture is drawn shifted left and up by the
	/// offsets. With an offset of 40 and a crop 10 wide, texture columns 40 to 49 show.
	/// </summary>
	private void DrawCroppedImage(Texture texture, Rect crop, int imageOffsetX, int imageOffsetY, int width, int height)
	{
		GUI.BeginGroup(crop);
		tempRect.x = -imageOffsetX;
		tempRect.y = -imageOffsetY;
		tempRect.width = width;
		tempRect.height = height;
		GUI.DrawTexture(tempRect, texture);
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Builds one quad per character on the parent's mesh, in its local space, with height in local
	/// units and widths scaled from pixel ratios. A material using the font texture is created only
	/// when a renderer is added here; an existing renderer keeps its material. Empty text returns
	/// after the old mesh is destroyed, without assigning a new one.
	/// </summary>
	public void CreatePolygonText(Transform parent, string text, int font, float height, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Grab the gameobject's filter and renderer references
		var meshFilter = parent.GetComponent<MeshFilter>();
	
			// Add a mesh filter if this parent gameobject doesn't have one
		if(meshFilter == null)
		{ 
			meshFilter = parent.gameObject.AddComponent<MeshFilter>();
		}
	
		// Destroy the old mesh and create a new one it if had a mesh
		if(meshFilter.mesh != null)
		{
			Destroy(meshFilter.mesh);
		}
		
		// Try and grab a reference to the mesh renderer, create one if it doesn't exist
		var meshRenderer = parent.GetComponent<MeshRenderer>();
		
		if(meshRenderer == null)
		{
			meshRenderer = parent.gameObject.AddComponent<MeshRenderer>();
			var meshShader = Shader.Find("Mobile/Particles/Alpha Blended");
			meshRenderer.material = new Material(meshShader);
			meshRenderer.material.SetTexture("_MainTex", bitmapFont[font].fontTexture);
		}
		
		var stringLength = text.Length;
		
		if(stringLength == 0)
		{
			return;
		}

		var vertices = new Vector3[4 * stringLength];
		var normals = new Vector3[4 * stringLength];
		var uv = new Vector2[4 * stringLength];
		var triangles = new int[6 * stringLength];
		
		// Loop through each character to generate persistent triangles
		float positionX = 0.0f;
		float width = 0.0f;
		for(int i = 0; i < stringLength; i++)
		{
			// Calculate the current characters width
			var characterWidth = height * ((float)fontWidth[font] / (float)fontHeight[font]);
			var currentCharacterRatio = 0.0f;
			var currentCharacterWidth = 0.0f;
			
			var j = 0;
			// j is declared outside the loop so the UV and triangle code below can read the
			// matched entry.
			for(j = 0; j < fontNumChars[font]; j++)
			{
				if(fontCharacterChar[font][j] == text[i])
				{
					currentCharacterRatio = (float)fontCharacterWidth[font][j] / (float)fontWidth[font];
					currentCharacterWidth = currentCharacterRatio * characterWidth;
					break;
				}
			}
		
			var indexVerticesUVNormals = i * 4;
			var indexTriangles = i * 6;
			
			// Update vertices
			vertices[indexVerticesUVNormals] = new Vector3(positionX + 0.0f, 0.0f, 0.0f);
			vertices[indexVerticesUVNormals + 1] = new Vector3(positionX + currentCharacterWidth, 0.0f, 0.0f);
			vertices[indexVerticesUVNormals + 2] = new Vector3(positionX + 0.0f, height, 0.0f);
			vertices[indexVerticesUVNormals + 3] = new Vector3(positionX + currentCharacterWidth, height, 0.0f);
			
			// Keep track of the biggest width
			if(width < positionX + currentCharacterWidth)
			{
				width = positionX + currentCharacterWidth;
			}
			
			// Update normals
			for(int k = 0; k < normals.Length; k++)
			{
				normals[k] = Vector3.up;	
			}
				
			// Update uvs
			var currentCharacterUVoffset = (float)(fontCharacterOffsetX[font][j]) / (float)(fontWidth[font]);
			var currentCharacterUVwidth = currentCharacterRatio;
			uv[indexVerticesUVNormals] = new Vector2(currentCharacterUVoffset, 0.0f);
			uv[indexVerticesUVNormals + 1] = new Vector2(currentCharacterUVoffset + currentCharacterUVwidth, 0.0f);
			uv[indexVerticesUVNormals + 2] = new Vector2(currentCharacterUVoffset, 1.0f);
			uv[indexVerticesUVNormals + 3] = new Vector2(currentCharacterUVoffset + currentCharacterUVwidth, 1.0f);

			// Update triangle indices, handle characters with no uv
			if(fontCharacterOffsetX[font][j] >= 0)
			{
				// Two triangles per quad, 0-2-3 and 0-3-1, sharing the diagonal from vertex 0 to
				// vertex 3.
				triangles[indexTriangles + 0] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 1] = indexVerticesUVNormals + 2;
				triangles[indexTriangles + 2] = indexVerticesUVNormals + 3;
				triangles[indexTriangles + 3] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 4] = indexVerticesUVNormals + 3;
				triangles[indexTriangles + 5] = indexVerticesUVNormals + 1;
			}
			else
			{
				triangles[indexTriangles + 0] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 1] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 2] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 3] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 4] = indexVerticesUVNormals + 0;
				triangles[indexTriangles + 5] = indexVerticesUVNormals + 0;
			}
			
			// Calculate position of next character using kerning
			positionX += currentCharacterWidth + (float)fontKerning[font] / (float)fontWidth[font] * characterWidth;
		}
		
		// Apply and handle alignment
		float offsetX = 0.0f;
		float offsetY = 0.0f;
		
		if(alignmentHorizontal == AlignmentHorizontal.RIGHT)
		{
			offsetX = -width;
		}
		else if(alignmentHorizontal == AlignmentHorizontal.CENTER)
		{
			offsetX = -width / 2.0f;
		}
		
		// Mesh y points up, so TOP lowers the text by its height to put its top edge at the
		// origin; BOTTOM leaves the bottom edge there.
		if(alignmentVertical == AlignmentVertical.TOP)
		{
			offsetY = -height;
		}
		else if(alignmentVertical == AlignmentVertical.CENTER)
		{
			offsetY = -height / 2.0f;
		}
		
		// Adjust points offset
		if(offsetX != 0.0f || offsetY != 0.0f)
		{
			for(int i = 0; i < vertices.Length; i++)
			{
				vertices[i].x += offsetX;
				vertices[i].y += offsetY;
			}
		}
		
		// Feed data to mesh
		var mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.normals = normals;
		
		// Assign the mesh to the parent gameobject
		meshFilter.mesh = mesh;
	}
	
	public int GetSpriteFrameWidth(int spriteIndex)
	{
		return spriteStrip[spriteIndex].frameWidth;
	}
	
	public int GetSpriteHeight(int spriteIndex)
	{
		return spriteStrip[spriteIndex].textureHeight;
	}
	
	/// <summary>
	/// Same screen-size mapping as fonts; returns -1 when no strip has the mapped name.
	/// </summary>
	public int GetSpriteIndex(string spriteName)
	{
		// Check if the sprite name has a mapping for the current resolution
		var mappedName = GetScreenSizeMapping(spriteName);
		
		for(int i = 0; i < numSpriteStrips; i++)
		{
			if(spriteStrip[i].name.Equals(mappedName))
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the first chapter with this name, or -1.
	/// </summary>
	public int GetSpriteChapterIndex(int spriteIndex, string chapterName)
	{
		for(int i = 0; i < spriteStrip[spriteIndex].chapter.Length; i++)
		{
			if(spriteStrip[spriteIndex].chapter[i].name.Equals(chapterName))
			{
				return i;
			}
		}	
		
		return -1;
	}
	
	/// <summary>
	/// For example, 8 frames at 0.1 seconds each last 0.8 seconds.
	/// </summary>
	public float GetSpriteDuration(int spriteIndex)
	{
		return spriteStrip[spriteIndex].frameTime * spriteStrip[spriteIndex].numFrames;
	}
	
	public void DrawSpriteWithTime(int spriteIndex, float time, int x, int y, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Determine the frame to show
		var displayFrame = (int)(time / spriteStrip[spriteIndex].frameTime);
		
		if(displayFrame > spriteStrip[spriteIndex].numFrames - 1)
		{
			displayFrame = spriteStrip[spriteIndex].numFrames - 1;
		}
		
		var frameOffsetX = displayFrame * spriteStrip[spriteIndex].frameWidth;
		
		DrawSpriteAsOffset(spriteIndex, frameOffsetX, x, y, alignmentHorizontal, alignmentVertical);
	}
	
	public void DrawSpriteWithRatio(int spriteIndex, float ratio, int x, int y, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Determine the frame to show
		var displayFrame = (int)((spriteStrip[spriteIndex].numFrames - 1) * ratio);
		var frameOffsetX = displayFrame * spriteStrip[spriteIndex].frameWidth;
	
		DrawSpriteAsOffset(spriteIndex, frameOffsetX, x, y, alignmentHorizontal, alignmentVertical);
	}
	
	public void DrawSprite(int spriteIndex, int x, int y, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Called for single image who don't have animation
		DrawSprite(spriteIndex, 0, x, y, 0.0f, false, alignmentHorizontal, alignmentVertical);
	}
	
	/// <summary>
	/// Returns true only when loop is false and time has gone past the chapter's last frame. Strips
	/// with one frame or no chapters always draw frame 0 and return false.
	/// </summary>
	public bool DrawSprite(int spriteIndex, int chapterIndex, int x, int y, float time, bool loop, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Determine the frame to show
		var isFinished = false;
		var frameOffsetX = 0;
		
		if(spriteStrip[spriteIndex].numFrames > 1 && spriteStrip[spriteIndex].chapter.Length > 0)
		{
			var startingFrame = spriteStrip[spriteIndex].chapter[chapterIndex].startFrame;
			var endingFrame = spriteStrip[spriteIndex].chapter[chapterIndex].endFrame;
		
			var isReversed = startingFrame > endingFrame;
			// numFrames is the span between the two ends, one less than the number of frames
			// shown: a chapter from 2 to 6 gives 4.
			var numFrames = isReversed?startingFrame - endingFrame:endingFrame - startingFrame;
		
			var displayFrame = (int)(time / spriteStrip[spriteIndex].frameTime);

			if(displayFrame > numFrames)
			{
				if(loop == true)
				{
					// With looping, modulus back into range
					if(numFrames > 0)
					{
						// For a chapter from 2 to 6 (5 frames), a displayFrame of 6 wraps to 1,
						// which shows frame 3.
						displayFrame = displayFrame % (numFrames + 1);
					}
					else
					{
						displayFrame = 0;
					}
				}
				else
				{
					// Without looping, clamp and mark animation as finished
					displayFrame = numFrames;
					isFinished = true;
				}
			}

			// A reversed chapter counts down from its start: start 6, end 2 and displayFrame 1
			// show frame 5.
			var actualFrameNumber = isReversed?startingFrame - displayFrame : startingFrame + displayFrame;
			frameOffsetX = actualFrameNumber * spriteStrip[spriteIndex].frameWidth;
		}
		
		DrawSpriteAsOffset(spriteIndex, frameOffsetX, x, y, alignmentHorizontal, alignmentVertical);
	
		return isFinished;
	}
	
	/// <summary>
	/// Alignment uses one frame's width and the full texture height, and the crop rectangle is one
	/// frame in size, so only the frame at frameOffsetX shows.
	/// </summary>
	private void DrawSpriteAsOffset(int spriteIndex, int frameOffsetX, int x, int y, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical)
	{
		// Handle alignment
		if(alignmentHorizontal == AlignmentHorizontal.RIGHT)
		{
			x = x - spriteStrip[spriteIndex].frameWidth;
		}
		else if(alignmentHorizontal == AlignmentHorizontal.CENTER)
		{
			x = x - spriteStrip[spriteIndex].frameWidth / 2;
		}
		
		if(alignmentVertical == AlignmentVertical.BOTTOM)
		{
			y = y - spriteStrip[spriteIndex].textureHeight;
		}
		else if(alignmentVertical == AlignmentVertical.CENTER)
		{
			y = y - spriteStrip[spriteIndex].textureHeight / 2;
		}
		
		screenCrop.x = x;
		screenCrop.y = y;
		screenCrop.width = spriteStrip[spriteIndex].frameWidth;
		screenCrop.height = spriteStrip[spriteIndex].textureHeight;
		DrawCroppedImage(spriteStrip[spriteIndex].texture, screenCrop, frameOffsetX, 0, spriteStrip[spriteIndex].textureWidth, spriteStrip[spriteIndex].textureHeight);
	}
}
