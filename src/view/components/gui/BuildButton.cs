/*
 * A press-and-release button driven by NGUI event-trigger calls. A press records the pointer
 * position and starts a coroutine that shrinks and offsets the button. It then waits until the
 * release clears isPressed, or until the pointer drifts more than 30 pixels. After restoring the
 * pose it raises the release events, or OnReleaseOutside if the drag cancelled the press.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace view.components.gui
{
    public class BuildButton : MonoBehaviour
    {
		public delegate void ButtonEvent(string id);
        public event Action<BuildButton> ButtonReleased;
		public event ButtonEvent OnReleaseOutside;
        public event ButtonEvent OnRelease;
        public event ButtonEvent OnPress;

        public Vector3 clickOff = Vector3.zero;
        [SerializeField]
        private float scaleFactor = 0.9f;
        public bool isDraggingButton;
        public string id;

        [HideInInspector]
        public List<EventDelegate> delegatelist;

        Vector3 origScale;
        Vector3 origPos;
        bool origPosSet;
        bool isPressed;
        bool doRelease = true;
        Vector2 lastDownPos;

        /// <summary>
        /// Restores the scale if the object was disabled mid-animation and left shrunken.
        /// </summary>
        protected void OnEnable()
        {
            if (origPosSet)
            {
                transform.localScale = origScale;
            }
        }

        /// <summary>
        /// Only plays the click sound and clears isPressed. The PressAnim loop sees this and fires
        /// the release events after its restore animation.
        /// </summary>
        public void UIEventTriggerOnRelease()
        {
            if (!enabled)
            {
                return;
            }

            if (doRelease)
            {
                view.components.sound.SoundManager.instance.PlaySound(view.components.sound.SoundNames.FX_CLICK);
            }

            isPressed = false;
        }

        public void UIEventTriggerOnPress()
        {
            if (!enabled)
            {
                return;
            }

            isPressed = true;
            lastDownPos = UICamera.lastEventPosition;

            if (OnPress != null)
            {
                OnPress.Invoke(id);
            }

            // Coroutines cannot start on an inactive object, so OnRelease fires at once. In this
            // path ButtonReleased and delegatelist are not invoked.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(PressAnim());
            } else
            {
                if (OnRelease != null)
                {
                    OnRelease.Invoke(id);
                }
            }
        }


        public void UIEventTriggerOnHoverOut()
        {
            if (!enabled)
            {
                return;
            }

        }

        protected virtual void OnButtonReleased()
        {
            if (ButtonReleased != null)
            {
                ButtonReleased(this);
            }
        }

        protected IEnumerator PressAnim()
        {
            // The resting pose is captured only on the first press, so later presses never record
            // a half-shrunk state as the original.
            if (!origPosSet)
            {
                origPosSet = true;
                origPos = transform.localPosition;
                origScale = transform.localScale;
            }

            Vector3 scl = origScale;
            doRelease = true;

            iTween.ScaleTo(gameObject, iTween.Hash("scale", scl * scaleFactor, "time", 0.075f));
            iTween.MoveTo(gameObject, iTween.Hash("position", origPos + clickOff, "islocal", true, "time", 0.075f));

            yield return new WaitForSeconds(0.075f);

            float size = 30f;

            // Unless isDraggingButton is set, moving the pointer more than 30 pixels from the
            // press point cancels the click. A 40-pixel drag sets doRelease false and leaves the
            // loop before release.
            while (isPressed)
            {
                Vector2 uppos = UICamera.lastEventPosition;
                if (!isDraggingButton)
                {
                    if ((uppos - lastDownPos).magnitude > size)
                    {
                        doRelease = false;
                        break;
                    }
                }

                yield return null;
            }

            iTween.ScaleTo(gameObject, iTween.Hash("scale", scl, "time", 0.1f));
            iTween.MoveTo(gameObject, iTween.Hash("position", origPos, "islocal", true, "time", 0.1f));

            yield return new WaitForSeconds(0.1f);

            // A normal release raises OnRelease, then ButtonReleased, then the inspector
            // delegates, in that order.
            if (doRelease)
            {
                if (OnRelease != null)
                {
                    OnRelease.Invoke(id);
                }

                OnButtonReleased();
                EventDelegate.Execute(delegatelist);

            } else
            {
                if (OnReleaseOutside != null)
                {
                    OnReleaseOutside.Invoke(id);
                }
            }
        }
        
    }
}
