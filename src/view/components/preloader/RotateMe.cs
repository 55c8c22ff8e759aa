/*
 * Spins the object about the vertical axis at adjustForce degrees per second, choosing the method
 * by whether it has a Rigidbody.
 */
using UnityEngine;

namespace view.components.preloader
{
    public class RotateMe : MonoBehaviour
    {
        public bool local = false;
        public int adjustForce;
        private Quaternion rotater;

        private void Start()
        {
        }

        // Update is called once per frame
        public void Update()
        {
            // Every branch turns adjustForce degrees per second.
            if (GetComponent<Rigidbody>())
            {
                if (local)
                {
                    Vector3 newRot = transform.localRotation.eulerAngles;
                    // Changes only the y Euler angle of the local rotation.
                    newRot.y += (Time.deltaTime * adjustForce);
                    transform.localRotation = Quaternion.Euler(newRot);
                }
                else
                {
                    transform.Rotate(Vector3.up, Time.deltaTime * adjustForce);
                }

            }
            else
            {
                rotater = Quaternion.AngleAxis(Time.deltaTime * adjustForce, Vector3.up);
                // Multiplying on the right turns about the object's own up axis.
                transform.localRotation = transform.localRotation * rotater;
            }
        }
    }
}
