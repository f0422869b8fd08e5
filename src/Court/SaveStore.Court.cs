internal partial class SaveStore
{
    internal string gxe
    {
        get { return this.path; }
    }

    /// <summary>
    /// A missing key with addDefault is first written as def through SetDouble, then read back, so
    /// the caller gets def.
    /// </summary>
    internal float dxc(string section, string key, float def, bool addDefault)
    {
        if (this.Get(section, key) == null && addDefault)
        {
            this.SetDouble(section, key, def);
        }
        return this.GetFloat(section, key, def);
    }
}
