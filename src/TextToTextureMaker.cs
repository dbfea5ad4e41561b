/*
 * Builds textures from text in two ways. MakeTexture copies square digit cells out of a
 * 16-by-16-cell atlas, the material's main texture, choosing each cell by team origin, home or
 * away, and digit, into a transparent texture it keeps for later calls. GetTextureFromText copies
 * the string's glyph pixels from a font texture into a newly created transparent texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextToTextureMaker
{
	private BRIDEREN.TeamOrigin				teamOrigin;
	private BRIDEREN.HomeAway				homeAway;

	private Texture2D					srcTexture;
	private Texture2D					dstTexture;

	/// <summary>
	/// This is the side length of each atlas cell copied and also the height of the digit texture.
	/// </summary>
	private int							kerningSize	= 64;

	public TextToTextureMaker()
	{
	}

	public Texture2D	TextTexture								{ get { return dstTexture; } }

	public void			Clear()
	{
		if (dstTexture != null)
			Object.DestroyImmediate(dstTexture);
		dstTexture		= null;
		srcTexture		= null;
	}

	public void			MakeTexture(Material material, string number, BRIDEREN.TeamOrigin teamOrigin, BRIDEREN.HomeAway homeAway)
	{
		this.teamOrigin	= teamOrigin;
		this.homeAway	= homeAway;

		// The texture is created only when none is held. Later calls reuse it and the first
		// srcTexture, and its width stays as set by the first number's length.
		if (dstTexture == null)
		{
			srcTexture	= material.mainTexture as Texture2D;

			// Multi-digit numbers get a 128-wide texture and a single digit gets 96.
			int				width	= (number.Length > 1) ? 128 : 96;
			dstTexture	= CreatefillTexture2D(width, kerningSize);
		}

		ApplyTextToTexture(number);
	}

	private void		ApplyTextToTexture(string number)
	{
		int		strLen	= number.Length;
		int		digit	= 0;
		int		charIdx	= 0;

		Color[]	pixels	= null;

		while(strLen > 0)
		{
			// This expects characters '0' to '9', which give digits 0 to 9.
			digit	= number[charIdx] - '0';

			pixels = GetTextureOffset(digit);

			// With two digits, the cells start at x = 10 and x = 60, and the second 64-wide cell
			// overwrites the first's last 14 columns. A single digit starts at x = 16 in the
			// 96-wide texture.
			if (number.Length > 1)
				dstTexture.SetPixels(10 + charIdx * 50, 0, kerningSize, kerningSize, pixels);
			else
				dstTexture.SetPixels(16, 0, kerningSize, kerningSize, pixels);

			charIdx++;
			strLen--;
		}
		// Apply uploads the written pixels; before this, SetPixels changes are not shown.
		dstTexture.Apply();
	}

	private Vector2		GetTextureOffsetVector(int digit)
	{
		float			unitWidth	= 1.0f / 16.0f;
		float			unitHeight	= 1.0f / 16.0f;

		Vector2			unit		= new Vector2(unitWidth, unitHeight);

		// Each team uses 20 consecutive cells: 0–9 for away and 10–19 for home. For example, team
		// value 2, digit 3, HOME gives 20 + 13 = 33, which is column 1, row 2.
		int				val			= ((int)teamOrigin - 1) * 20 + (digit + ((homeAway == BRIDEREN.HomeAway.HOME) ? 10 : 0));

		int				charXIndex	= val % 16;
		int				charYIndex	= val / 16;

		float			x			= charXIndex * unit.x;
		// Rows count downward from the top, while texture y starts at the bottom. Row 2 gives y =
		// 1 − 1/16 − 2/16 = 13/16.
		float			y			= 1.0f - unit.y - (charYIndex * unit.y);

		Vector2			vOffset		= new Vector2(x, y);

		return vOffset;
	}

	private Color[]		GetTextureOffset(int index)
	{
		Vector2				offset	= GetTextureOffsetVector(index);

		float				ox		= offset.x * srcTexture.width;
		float				oy		= (offset.y ) * srcTexture.height;

		// This reads a kerningSize square starting at the cell's bottom-left pixel.
		Color[]				pixels	= srcTexture.GetPixels((int)ox, (int)oy, kerningSize, kerningSize);
		return pixels;
	}

	protected Texture2D		CreatefillTexture2D(int textureWidth, int textureHeight)
	{
		
		// The fill is not applied here; callers call Apply after writing their own pixels.
		Texture2D			cTexture	= new Texture2D(textureWidth, textureHeight);
		int					len			= cTexture.width * cTexture.height;
		Color[]				fillColors	= new Color[len];
		
		for ( int i = 0; i < len; i++)
		{
			fillColors[i] = Color.clear;
		}
		
		cTexture.SetPixels(fillColors);
		
		return cTexture;

	}


	public Texture2D	GetTextureFromText(Font font, string str, int fontSize, int w, int h)
	{
		Texture2D	targetTexture	= CreatefillTexture2D(w, h);

		// This asks the font to place the string's glyphs in its texture before their character
		// info is read.
		font.RequestCharactersInTexture(str, fontSize);

		GetCalculateUVFormation(font, fontSize, str, ref targetTexture);

		return targetTexture;
	}

	private void		GetCalculateUVFormation(Font font, int fontSize, string str, ref Texture2D targetTexture)
	{
		font.material.SetColor("_TextColor", Color.black);
		Texture2D		cFontTexture	= font.material.mainTexture as Texture2D;

		// Raw data is copied into a new texture so that GetPixel reads from this copy. The copy is
		// destroyed at the end of the method.
		var rawTextureData = cFontTexture.GetRawTextureData();
		var cTextTexture = new Texture2D(cFontTexture.width, cFontTexture.height, cFontTexture.format, false);
		cTextTexture.LoadRawTextureData(rawTextureData);
		cTextTexture.Apply();

		int				index			= 0;
		Dictionary<char, UVVectors>	uvVecs	= new Dictionary<char, UVVectors>();

		Vector2			res				= new Vector2();

		int				x				= 0;
		int				y				= 0;

		int				posY			= targetTexture.height / 2;
		
		// Glyph rows are written downward from currentY − 20, one pixel row per step.
		int				currentY		= targetTexture.height + posY + fontSize - 2;
		
		index	= 0;

		int strLen = str.Length;

		int	unitWidth	= 5;

		// Each character advances stringWidth pixels, a fifth of the font texture's width.
		int	stringWidth	= cFontTexture.width / unitWidth;

		int	centerX	= cFontTexture.width / 2;

		int	posX	= 0;

		// These cases center the string on centerX. For 2 characters, posX = centerX −
		// stringWidth, so the string spans centerX ± stringWidth. Lengths outside 1–4 start at x =
		// 0.
		switch (str.Length)
		{
		case 1:
		{
			posX	= centerX - stringWidth / 2;
			break;
		}
		case 2:
		{
			posX	= centerX - stringWidth;
			break;
		}
		case 3:
		{
			posX	=  centerX - stringWidth / 2 - stringWidth;
			break;
		}
		case 4:
		{
			posX	=  centerX - stringWidth * 2;
			break;
		}

		}

		while (index < strLen)
		{
			CharacterInfo	encoded	= new CharacterInfo ();
			
			// This is a linear search by character index. A character that is not found keeps an
			// empty CharacterInfo with zero UVs.
			for (int i = 0; i < font.characterInfo.Length; i++)
			{
				if (str[index] == font.characterInfo[i].index)
				{
					encoded = font.characterInfo[i];
					break;
				}
			}

			UVVectors	uvVectors;
			// UV vectors are cached per character, so repeated characters in one string reuse
			// them.
			uvVecs.TryGetValue(str[index], out uvVectors);
			if (uvVectors == null)
			{
				uvVectors			= new UVVectors(encoded.uvTopLeft,
													encoded.uvTopRight,
													encoded.uvBottomLeft,
													encoded.uvBottomRight,
													cTextTexture);

				uvVecs.Add(str[index], uvVectors);
			}

			x	= 0;
			y	= 0;

			// These loops walk the glyph's edge lengths, rounded to whole unit steps.
			int		rows	= Mathf.RoundToInt(uvVectors.ty.magnitude);
			int		cols	= Mathf.RoundToInt(uvVectors.tx.magnitude);
			for (int row = 0; row < rows; row++)
			{
				// Sampling steps along the glyph's own edge directions from its top-left corner,
				// so flipped or rotated glyphs in the font texture are still read row by row.
				Vector2	i	= uvVectors.v * row;
				x	= 0;

				for (int col = 0; col < cols; col++)
				{
					Vector2	j	= uvVectors.u * col;
					res	= uvVectors.tl + j + i;

					// Each character is offset by index × stringWidth. Source coordinates are
					// truncated to whole pixels.
					targetTexture.SetPixel(posX + x + index * stringWidth, currentY - y - 20, cTextTexture.GetPixel((int)res.x, (int)res.y));
					x	++;
				}

				y++;
			}

			index++;
		}

		targetTexture.Apply();

		// Object.Destroy releases the temporary copy at the end of the frame, not immediately.
		Object.Destroy(cTextTexture);
	}

	/// <summary>
	/// Holds a glyph's corners converted from UV to pixel units. u and v are the unit directions of
	/// its top and left edges, and tx and ty are the full edge vectors whose lengths give the
	/// column and row counts.
	/// </summary>
	private class UVVectors
	{
		public Vector2	tl, tr, br, bl;
		public Vector2	u, v;
		public Vector2	tx, ty;

		public UVVectors(Vector2 tl, Vector2 tr, Vector2 bl, Vector2 br, Texture2D src)
		{
			this.tl.x	= tl.x * src.width;
			this.tl.y	= tl.y * src.height;

			this.tr.x	= tr.x * src.width;
			this.tr.y	= tr.y * src.height;

			this.br.x	= br.x * src.width;
			this.br.y	= br.y * src.height;

			this.bl.x	= bl.x * src.width;
			this.bl.y	= bl.y * src.height;


			// Normalizing makes one step along u or v move one pixel in the source texture.
			this.u		= (this.tr - this.tl).normalized;
			this.v		= (this.bl - this.tl).normalized;

			this.tx		= (this.tr - this.tl);
			this.ty		= (this.bl - this.tl);
		}

	}
}
