/// <summary>
/// Lists the sections that il tracks; None, the zero value, is il.Current's default.
/// </summary>
internal enum ik { None, cxu, fpq, fpr, fps }
