/*
 * Empty component that only declares the Kamcord custom UI callback interface.
 */
using UnityEngine;

public class CustomUIRecordingGUI : MonoBehaviour, KamcordCustomUICallbackInterface {
}
