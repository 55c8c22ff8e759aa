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
            // With a Rigidbody and global mode, the object turns adjustForce degrees per frame, so
            // the speed depends on frame rate. The other branches turn adjustForce degrees per
            // second.
            if (GetComponent<Rigidbody>())
            {
                if (local)
                {
                    Vector3 newRot = transform.localRotation.eulerAngles;
                    // Going through Euler angles can flip axes near a pitch of ±90°.
                    newRot.y += (Time.deltaTime * adjustForce);
                    transform.localRotation = Quaternion.Euler(newRot);
                }
                else
                {
                    transform.Rotate(Vector3.up, adjustForce);
                }

            }
            else
            {
                rotater = Quaternion.AngleAxis(Time.deltaTime * (float)adjustForce, Vector3.up);
                transform.localRotation = transform.localRotation * rotater;
            }
        }
    }
}
