// Stand-in for the Unity engine's Animator: it keeps its float parameters, no clips are played (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool applyRootMotion { get; set; }

        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
    }
}
