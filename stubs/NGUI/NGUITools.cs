// Stand-in for NGUI: NGUITools.AddChild and the TweenColor tween.
using UnityEngine;

public static class NGUITools
{
	/// A copy of prefab under parent, at the parent's origin, unrotated, unit scale, on the parent's layer.
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}
}

/// Moves the color of the UIWidget on its object from its current value to a target over a duration.
public class TweenColor : MonoBehaviour
{
	Color from, to;
	float duration, elapsed;

	static public void Begin (GameObject go, float duration, Color color)
	{
		TweenColor tc = go.GetComponent<TweenColor>();
		if (tc == null) tc = go.AddComponent<TweenColor>();
		tc.from = go.GetComponent<UIWidget>().color;
		tc.to = color;
		tc.duration = duration;
		tc.elapsed = 0f;
		tc.enabled = true;
	}

	void Update ()
	{
		elapsed += Time.deltaTime;
		float f = duration > 0f ? Mathf.Clamp(elapsed / duration, 0f, 1f) : 1f;
		GetComponent<UIWidget>().color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f,
			from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
		if (f >= 1f) enabled = false;
	}
}
