/*
 * Holds a named menu as an array of parsed commands, each made of a name, its words as parameters,
 * an optional item label and a target. The parameter list treats index -1 as a separate result
 * slot, holding a number or a text. Every other index is a word of the command, read as text,
 * float or int with invariant culture, and 0 is given when a word doesn't parse.
 */
using System.Globalization;

internal class ResourceHandle
{
	internal class ParamList
	{
		internal string[] Values;
		internal double Result;
		internal string ResultText;
		internal object[] Objects = new object[0];

		internal ParamList(params string[] values)
		{
			this.Values = values;
		}

		internal ScriptValue fpc(int index)
		{
			// An index with no object gives a ScriptValue that holds null.
			return new ScriptValue(this, index, index >= 0 && index < this.Objects.Length ? this.Objects[index] : null);
		}

		internal int joe
		{
			get { return this.Values.Length; }
		}

		internal string fpn(int index)
		{
			// Index -1 gives the result text or, when there is none, the number in invariant form,
			// so 2.5 reads "2.5". A word beyond the end gives an empty string.
			return index < 0 ? this.ResultText ?? this.Result.ToString(CultureInfo.InvariantCulture) : index < this.Values.Length ? this.Values[index] : string.Empty;
		}

		internal float fph(int index)
		{
			float value;
			return float.TryParse(this.fpn(index), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
		}

		internal double fpf(int index)
		{
			// Only index -1 bypasses text parsing and returns the stored number as it is.
			return index < 0 ? this.Result : this.fph(index);
		}

		internal void fpo(string text, int index, bool translate)
		{
			if (translate)
			{
				text = Localizer.ddo(text, true, false);
			}
			if (index < 0)
			{
				this.ResultText = text;
				return;
			}
			this.SetString(index, text);
		}

		internal int fpg(int index)
		{
			int value;
			// Only whole numbers parse, so "1.5" gives 0 here, and fpi then reads it as false.
			return int.TryParse(this.fpn(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		internal bool fpi(int index)
		{
			return this.fpg(index) != 0;
		}

		internal void fpl(double value, int index)
		{
			if (index < 0)
			{
				// Clears the result text so that fpn(-1) shows this number.
				this.Result = value;
				this.ResultText = null;
				return;
			}
			this.SetString(index, value.ToString(CultureInfo.InvariantCulture));
		}

		internal void SetString(int index, string value)
		{
			if (index >= this.Values.Length)
			{
				// Growing the array leaves null in any slot skipped between the old length and the
				// new index.
				System.Array.Resize(ref this.Values, index + 1);
			}
			this.Values[index] = value;
		}
	}

	internal class CommandArgs
	{
		internal string Name;
		internal ParamList hsj;
		// An item's label (null: a command the screen runs when it opens); the ini value its result goes to.
		internal string Label;
		internal string[] Target;

		internal CommandArgs(string name, params string[] values)
		{
			this.Name = name;
			this.hsj = new ParamList(values);
		}
	}

	internal string Name;
	internal int grf;
	internal CommandArgs[] hth = new CommandArgs[0];

	internal ResourceHandle(string name)
	{
		this.Name = name;
	}

	internal void cta()
	{
		this.hth = new CommandArgs[0];
	}

	internal static string cyw()
	{
		return Localizer.hxj != null ? "Menu = " + Localizer.hxj.Name + "\n" : "Menu = <none>\n";
	}
}
