// A value of a menu-script command's parameter list (CommandArgs.hsj.fpc): the command reads a number from it and
// writes a number or a text back; jnk is the script object the screen passed with it.
internal class ScriptValue
{
	private readonly ResourceHandle.ParamList list;

	private readonly int index;

	internal object jnk;

	internal ScriptValue(ResourceHandle.ParamList list, int index, object payload)
	{
		this.list = list;
		this.index = index;
		this.jnk = payload;
	}

	internal int fov()
	{
		return this.list.fpg(this.index);
	}

	internal void foz(float value)
	{
		this.list.fpl(value, this.index);
	}

	internal void fpa(bool value)
	{
		this.list.fpl(value ? 1.0 : 0.0, this.index);
	}

	internal void fpb(string value)
	{
		this.list.SetString(this.index, value);
	}
}
