// Stand-in for NGUI: the widgets, anchor, follow and drag components the game's HUD uses.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Center }

	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
}

/// Keeps its object where the target is, each frame after the target has moved.
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	void LateUpdate ()
	{
		if (target != null) transform.position = target.position;
	}
}
