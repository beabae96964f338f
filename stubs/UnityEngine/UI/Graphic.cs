// Stand-in for Unity UI's Graphic, the base of Image and Text: a colour. Not Unity's code.
namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
}
