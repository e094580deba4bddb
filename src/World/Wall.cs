using UnityEngine;
using UnityEngine.EventSystems;

namespace EyeSim.World
{
    /// <summary>
    /// A straight wall between two points on the floor. Its transform is the wall's layout:
    /// position the midpoint (raised by half the height so it stands on the floor), right along
    /// the wall from start to end, local scale x the length, y the height and z the thickness.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class Wall : MonoBehaviour, IPointerClickHandler
    {
        private Vector3 startPoint;
        private Vector3 endPoint;
        private Color? color;

        /// <summary>
        /// The colour given to the wall, or null when it keeps its material's own.
        /// </summary>
        public Color? Color
        {
            get => color;
            set
            {
                color = value;
                if (value.HasValue && TryGetComponent(out Renderer wallRenderer)) wallRenderer.material.color = value.Value;
            }
        }

        public void SetStartPoint(Vector3 point)
        {
            startPoint = point;
            Layout();
        }

        public void SetEndPoint(Vector3 point)
        {
            endPoint = point;
            Layout();
        }

        // Lays the wall out from both stored points; equal points give a zero-length wall.
        private void Layout()
        {
            Vector3 along = endPoint - startPoint;
            along.y = 0f;
            Vector3 scale = transform.localScale;
            transform.localScale = new Vector3(along.magnitude, scale.y, scale.z);
            transform.position = (startPoint + endPoint) * 0.5f + Vector3.up * (scale.y * 0.5f);
            // Yaw is clockwise about up, so an angle a from +x towards +z is a yaw of -a.
            transform.rotation = Quaternion.Euler(0f, -Mathf.Atan2(along.z, along.x) * Mathf.Rad2Deg, 0f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            EnvironmentSelection.Select(this);
        }
    }
}
