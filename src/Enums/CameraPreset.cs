// CGameTe.ezg ini value; ordered (preset >= bhe ...).
internal enum CameraPreset
{
	bhd, bhe, bhf, bhg, bhi = 5, bhj, bhk,
}
