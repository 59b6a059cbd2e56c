/*
 * Builds a number out of sprite images: each character of the string spawns one UI Image from the
 * UISpawner base, tinted with color. Digits map to sprites[0] to sprites[9] and '.' maps to
 * sprites[10].
 */
using UnityEngine;

public class UIText : UISpawner
{
	public string text;
	public Sprite[] sprites;

	public Color color = Color.white;
	private string lastStringValue;

	void Awake()
	{
		setValue(text);
	}
	
	public void setValue(string value)
	{
		// Unchanged strings are skipped, so a null text that equals the initial null
		// lastStringValue spawns nothing.
		if(value != lastStringValue)
		{
			clear();
			for(int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if( c == '.')
				{
					UnityEngine.UI.Image im = spawn<UnityEngine.UI.Image>();
					im.color = color;
					im.sprite = sprites[10];
				}
				else
				{
					// Characters below '0', such as '-' or a space, give a negative val and are
					// dropped.
					int val = (int)c - (int)'0';
					if(val >= 0 && val <= 10)
					{
						UnityEngine.UI.Image im = spawn<UnityEngine.UI.Image>();
						im.color = color;
						im.sprite = sprites[val];
					}
				}
			}
			lastStringValue = value;
		}
	}

	public void setValue(float value)
	{
		// "F" with the invariant culture gives two decimals and a dot, so 3.14159 becomes "3.14".
		setValue(value.ToString("F", System.Globalization.CultureInfo.InvariantCulture));
	}

	public void setValue(int value)
	{
		setValue(value.ToString());
	}
}
