/*
 * A component whose public head and neck transforms are assigned in the Unity inspector.
 */
using UnityEngine;

internal class CChairUmpireDesc : MonoBehaviour
{
    public Transform m_Head;
    public Transform m_Neck;
}
