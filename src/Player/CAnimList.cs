using UnityEngine;

// The component on each "Animation/<Anim>/!List" prefab: the clips of one animation with their descriptions.
internal class CAnimList : MonoBehaviour
{
    internal class CAnimInfo
    {
        internal string m_Name = string.Empty;
        internal AnimationClip m_Strike;
        internal AnimationClip m_StrikeLow;
        internal AnimationClip m_StrikeHigh;
        internal string m_Speed = string.Empty;
        internal string m_Info = string.Empty;
        internal string m_Author = string.Empty;
        internal string m_Acceleration;
    }

    internal CAnimInfo[] m_List;
    internal AssetBundle m_AssetBundle;
}
