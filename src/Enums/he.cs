// Chat keys: hgc = block/unblock, then the preset chats up to hgu.
internal enum he
{
	hgc, hgu = 18,
}
