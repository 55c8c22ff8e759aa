/*
 * Gives a widget and an ordered list of child widgets consecutive NGUI depths. It recurses into
 * children that have their own DepthSort, so nested groups fill a continuous range of depths.
 */
using UnityEngine;
using System.Collections.Generic;

namespace view.components.gui
{
	public class DepthSort : MonoBehaviour
    {
        public GameObject[] children;

        private UIWidget mainWidget;
        private int _depth;
        /// <summary>
        /// Reports the main widget's depth when one exists, and otherwise the last value passed to
        /// UpdateDepth.
        /// </summary>
        public int depth
        {
            get {
                if (mainWidget != null)
                {
                    return mainWidget.depth;
                }
                return _depth;
            }
        }

        List<UIWidget> widgets = new List<UIWidget>();

        public void Awake()
        {
            if (widgets.Count == 0)
            {
                Init();
            }
        }

        /// <summary>
        /// Appends to widgets and does not clear it, so it is only called while the list is empty.
        /// </summary>
        public void Init()
        {
            mainWidget = GetComponent<UIWidget>();
                        
            if (children != null)
            {
                foreach (GameObject child in children)
                {
                    UIWidget widget = child.GetComponent<UIWidget>();
                    if (widget != null)
                    {
                        widgets.Add(widget);
                    }
                }
            }
        }

        public void AddChild(UIWidget child)
        {
            if (widgets.Count == 0)
            {
                Init();
            }
            widgets.Add(child);
        }

        public void AddChild(UIWidget child, int i)
        {
            if (widgets.Count == 0)
            {
                Init();
            }
            widgets.Insert(i, child);
        }


        /// <summary>
        /// Trace with base 100 and two children, where the first has its own DepthSort with one
        /// child. The first child gets 101, its child gets 102, and the recursion returns 102. The
        /// second child gets 103, and the method returns 103, the highest depth used.
        /// </summary>
        public int UpdateDepth(int baseDepth)
        {
            if (widgets.Count == 0)
            {
                Init();
            }
            if (mainWidget != null)
            {
                mainWidget.depth = baseDepth;
            }

            _depth = baseDepth;

            int depth = baseDepth;
            for (int i = 0; i < widgets.Count; i++)
            {
                depth++;
                int childDepth = depth;
                if (widgets[i].name == "ScrollView")
                {
                    Debug.Log("ScrollView widget here");
                }
                DepthSort childAbove = widgets[i].GetComponent<DepthSort>();
                if (childAbove != null)
                {
                    //add on all of the depth for the childs
                    depth = childAbove.UpdateDepth(depth);
                }
                UIPanel childPanel = widgets[i].GetComponent<UIPanel>();
                if (childPanel != null)
                {
                    // A child with its own UIPanel has that panel's depth set too, so the panel
                    // sorts at the child's slot.
                    childPanel.depth = childDepth;
                }

                widgets[i].depth = childDepth;
            }
            return depth;
        }
	}
}
