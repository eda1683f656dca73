/*
 * Every LateUpdate, copies the root's position and yaw, and destroys its own object once the root
 * is gone.
 */
using UnityEngine;

namespace FellowDroid
{
    /// <summary>
    /// Держит объект в позиции корня с его поворотом только по оси Y;
    /// уничтожает объект, когда корня больше нет.
    /// </summary>
    internal class WorldAnchor : MonoBehaviour
    {
        internal Transform Root;

        private void LateUpdate()
        {
            if (Root == null) { Destroy(gameObject); return; }
            transform.position = Root.position;
            // Only the Y angle is kept, so the object turns with the root but never tilts.
            transform.rotation = Quaternion.Euler(0f, Root.eulerAngles.y, 0f);
        }
    }
}
