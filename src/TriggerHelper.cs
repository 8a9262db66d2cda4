using UnityEngine;

/// <summary>
/// A hero's hit trigger: blasts and enemy shots that touch it are meant for toAttach.
/// </summary>
public class TriggerHelper : MonoBehaviour
{
	public GameObject toAttach;
}
