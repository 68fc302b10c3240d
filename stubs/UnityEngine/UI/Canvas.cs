// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer: the root of a UI tree and alpha state.
// Nothing is drawn; a disabled Canvas hides its tree from the device stand-in's screen.
using System;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }

    public class CanvasRenderer : Component
    {
        [NonSerialized] private float alpha = 1f;

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public float GetAlpha()
        {
            return alpha;
        }
    }
}
