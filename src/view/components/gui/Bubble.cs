/*
 * Keeps a GUI bubble over a world-space target. It projects the target into the coordinates of the
 * shared mainWidget and hides the bubble when the island mesh blocks the view. Closer bubbles draw
 * on top and appear larger. The heavy work runs only when the camera or target has moved enough,
 * or when forceUpdatePosition is set.
 */
using UnityEngine;
using view.components.island;

namespace view.components.gui
{
	public class Bubble : MonoBehaviour
    {
        /// <summary>
        /// Shared by all bubbles and used in GetScreenPoint, so it must be assigned before any
        /// PositionBubble call.
        /// </summary>
        public static UIWidget mainWidget;
        public Vector3 bubbleOffset = Vector3.zero;
        public GameObject targetGameObject;
        public GameObject bubbleGameObject;
        public Transform bubbleTransform;
        public float camDist;

        private Vector3 lastUpdateCameraPos = Vector3.zero;
        private Vector3 lastUpdateTargetPos = Vector3.zero;
        private bool active = true;

        public bool forceUpdatePosition;

        DepthSort depthSort;
        UIWidget uiwidget;

        void Awake()
        {
            bubbleGameObject = gameObject;
            bubbleTransform = gameObject.transform;
            depthSort = bubbleGameObject.GetComponent<DepthSort>();
            uiwidget = bubbleGameObject.GetComponent<UIWidget>();
        }

        private Vector2 GetScreenPoint(Vector3 worldPos)
        {
            Vector2 scrPoint = Camera.main.WorldToViewportPoint(worldPos);

            // Viewport coordinates run from 0 to 1 and are shifted so the widget centre is the
            // origin. With a width of 1000, x = 0.5 gives 0 and x = 0 gives -500.
            return new Vector2(mainWidget.width * scrPoint.x - mainWidget.width / 2, mainWidget.height * scrPoint.y - mainWidget.height / 2);
        }
        public bool PositionBubble()
        {
            return PositionBubble(targetGameObject.transform.position + bubbleOffset);
        }

        public bool PositionBubble(Vector3 targetPos)
        {
            if (Camera.main == null)
            {
                return false;
            }
            //only redo this if the camera or the target has moved
            if (forceUpdatePosition
                || Vector3.Distance(lastUpdateCameraPos, Camera.main.transform.position) > 0.5f
                || Vector3.Distance(lastUpdateTargetPos, targetPos) > 0.1f)
            {
                forceUpdatePosition = false;

                lastUpdateCameraPos = Camera.main.transform.position;
                lastUpdateTargetPos = targetPos;

                Vector2 pos = GetScreenPoint(targetPos);

                bubbleTransform.localPosition = pos;

                Vector3 camPos = Camera.main.transform.position;
                Ray ray = new Ray(camPos, targetPos - camPos);
                RaycastHit hit;
                // Only the island mesh counts as an occluder, checked out to 1000 units. With no
                // hit, hitDist stays at float.MaxValue, so the bubble stays visible.
                bool rayHit = IslandMesh.instance.meshCollider.Raycast(ray, out hit, 1000);
                float hitDist = float.MaxValue;
                if (rayHit)
                {
                    hitDist = Mathf.Min(hitDist, Vector3.Distance(camPos, hit.point));
                }

                float camDistance = Vector3.Distance(camPos, targetPos);
                camDist = camDistance;
                // The extra unit lets a target sitting on or just behind the mesh surface still
                // count as visible.
                active = (camDistance <= hitDist + 1);

                if (active != bubbleGameObject.activeSelf)
                {
                    bubbleGameObject.SetActive(active);
                }

                if (active)
                {
                    int camDistInt = Mathf.RoundToInt(camDistance);
                    // Closer targets get higher depth. At distance 200 the depth is 800, which
                    // draws above a bubble at distance 300 with depth 700.
                    int depth = 1000 - camDistInt;

                    if (depthSort != null && depthSort.depth != depth)
                    {
                        depthSort.UpdateDepth(depth);
                    }

                    uiwidget.depth = depth;

                    //Scale up as the camera gets closer
                    float desiredScale = 1.2f - 0.5f * (camDistInt / 700f);
                    desiredScale = Mathf.Clamp01(desiredScale);

                    if (bubbleTransform.localScale.x != desiredScale)
                    {
                        bubbleTransform.localScale = new Vector3(desiredScale, desiredScale, 1);
                    }
                }
            }
            return active;
        }
    }

}
