// A stand-in for UnityEngine.UI.Graphic, written from this project's callers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
