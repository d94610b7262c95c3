/*
 * Base for pooled list items: holds the PositionIndex the list assigns, reports size from the
 * RectTransform's sizeDelta, and moves through anchoredPosition.
 */
using UnityEngine;

namespace FennoDor.Core.GameUI.TemplateControl.LoopList
{
    public abstract class LoopListItemBase : MonoBehaviour
    {   
        
        public RectTransform RectTrans { get; private set; }
        public int PositionIndex;

        public virtual float Height
        {
            get
            {
                // Fetched here as well because Awake does not run on an object that has never been
                // active, and the list reads sizes from templates and clones that may be inactive.
                if (RectTrans == null)
                {
                    RectTrans = GetComponent<RectTransform>();
                }

                return RectTrans.sizeDelta.y;
            }
        }

        public virtual float Width
        {
            get
            {
                if (RectTrans == null)
                {
                    RectTrans = GetComponent<RectTransform>();
                }


                return RectTrans.sizeDelta.x;
            }
        }


        protected void Awake()
        {
            RectTrans = GetComponent<RectTransform>() ;
        }


        public void SetPosition(Vector2 vector2)
        {
            if (RectTrans == null)
            {
                RectTrans = GetComponent<RectTransform>() ;
            }

            RectTrans.anchoredPosition = vector2;
        }
    }
}
