using UnityEngine;

// The career hub's scene object (shown with its scene).
internal class CCoachCenter : MonoBehaviour
{
	internal bool Shown;
	internal bool SceneReady;

	private void Awake()
	{
		CGame.CoachCenter = this;
	}

	internal void Set()
	{
		this.Shown = true;
		base.gameObject.SetActive(true);
	}

	internal void boo()
	{
		this.SceneReady = true;
		this.Set();
	}

	internal void boq()
	{
		this.Shown = false;
	}
}
