// Stand-in for Unity UI's graphics: Graphic, Image, Text, Outline and the masks and layout
// components the game switches on and off. Nothing is drawn. Not Unity's code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public bool preserveAspect;
        public int fillOrigin;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }

    public class RectMask2D : UIBehaviour { }

    public class Mask : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : LayoutGroup { }
}
