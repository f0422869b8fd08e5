/*
 * Declares two nested enums, of three and four members, each numbered from 0.
 */
namespace n
{
	internal partial class CPlayerBnk
	{
		internal enum f { ene, eng, enh }

		internal enum h { enj, enk, enl, enm }
	}
}
