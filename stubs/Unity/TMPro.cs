// Stand-in for TextMesh Pro in Unity (not the real package): a text component holding its text and material.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
		public Material fontMaterial;
	}
}
