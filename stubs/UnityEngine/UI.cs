// Stand-in for the Unity engine's UI (not Unity's code): text and images with an alpha; nothing is
// drawn, and a cross-fade sets its alpha at once.
namespace UnityEngine.UI
{
    public class CanvasRenderer
    {
        private float alpha = 1;

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public float GetAlpha()
        {
            return alpha;
        }
    }

    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);

        public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
    }
}
