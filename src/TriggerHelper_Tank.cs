using UnityEngine;

/// <summary>
/// The heroes' tank's hit trigger: blasts and enemy shots that touch it are meant for toAttach.
/// </summary>
public class TriggerHelper_Tank : MonoBehaviour
{
	public GameObject toAttach;
}
