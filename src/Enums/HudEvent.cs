// (int)rd == 0 is the first event (bdi).
internal enum HudEvent
{
	bdi, bdj, bdk, bdl, bdm, bdn, bdo, bdp, bdq, bdr, bds, bdt, bdu, bdv, bdw, bdx, bdy, bgr,
}
