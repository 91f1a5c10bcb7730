using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The move/rotate/scale gizmo. A left press on one of its axes starts a drag that moves the
    /// handle along that axis, rotates it about it or scales it along it, always from the transform
    /// it had at the press, snapped to the static snap values (0 means no snap).
    /// </summary>
    public class SelectionHandle : MonoBehaviour
    {
        public delegate void HandleEvent(EditorTransform transform);
        public delegate void HandleFinishEvent();

        public static float positionSnapValue = 0f;
        public static float rotationSnapValue = 0f;
        public static float scaleSnapValue = 0f;

        public event HandleEvent OnHandleBegin;
        public event HandleEvent OnHandleMove;
        public event HandleFinishEvent OnHandleFinish;

        public EditorInputInstance input;
        public Camera cam;
        /// <summary>
        /// The axes' colliders, children of the handle, along its local x, y and z.
        /// </summary>
        public MeshCollider xAxis;
        public MeshCollider yAxis;
        public MeshCollider zAxis;

        private EditMode tool = EditMode.MOVE;
        private bool dragging = false;
        private Vector3 axis;
        private EditorTransform start;
        private float startMouseX;
        private float startAlongAxis;

        /// <summary>
        /// True from the press on an axis until the frame after the release, so the release is
        /// never taken for a click by EditorLogic, whichever of the two updates first.
        /// </summary>
        public bool InUse()
        {
            return dragging;
        }

        void Awake()
        {
            // Nothing is selected when the editor starts.
            SetIsHidden(true);
        }

        public void SetIsHidden(bool hidden)
        {
            // Hidden (inactive) axes are not hit by the raycast, so a hidden handle cannot be used.
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(!hidden);
            }
        }

        public void SetTRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            transform.position = position;
            transform.rotation = rotation;
            transform.localScale = scale;
        }

        public void SetTool(EditMode mode)
        {
            tool = mode;
        }

        void Update()
        {
            ButtonEvent button = input.mouseLeftEvent;
            if (!dragging)
            {
                if (button.OnDown)
                {
                    Begin();
                }
            }
            else if (button.OnUp)
            {
                OnHandleFinish?.Invoke();
            }
            else if (!button.isDown)
            {
                dragging = false;
            }
            else if (input.mouseMoveEvent.moved)
            {
                Drag();
            }
        }

        private void Begin()
        {
            GameObject hit = HandleUtility.ObjectRaycast(MouseRay(), new List<GameObject> { xAxis.gameObject, yAxis.gameObject, zAxis.gameObject });
            if (hit == null)
            {
                return;
            }
            axis = hit == xAxis.gameObject ? Vector3.right : hit == yAxis.gameObject ? Vector3.up : Vector3.forward;
            dragging = true;
            start = new EditorTransform(transform);
            startMouseX = input.rawMouseX;
            startAlongAxis = AlongAxis();
            OnHandleBegin?.Invoke(start);
        }

        private void Drag()
        {
            switch (tool)
            {
                case EditMode.MOVE:
                    float distance = SnapUtility.Snap(AlongAxis() - startAlongAxis, positionSnapValue);
                    transform.position = start.position + start.rotation * axis * distance;
                    break;
                case EditMode.ROTATE:
                    // One degree per pixel of horizontal mouse movement.
                    float angle = SnapUtility.Snap(input.rawMouseX - startMouseX, rotationSnapValue);
                    transform.rotation = start.rotation * Quaternion.AngleAxis(angle, axis);
                    break;
                case EditMode.SCALE:
                    transform.localScale = start.scale + axis * SnapUtility.Snap(AlongAxis() - startAlongAxis, scaleSnapValue);
                    break;
            }
            OnHandleMove?.Invoke(new EditorTransform(transform));
        }

        private Ray MouseRay()
        {
            return cam.ScreenPointToRay(new Vector2(input.rawMouseX, input.rawMouseY));
        }

        /// <summary>
        /// Where the mouse ray passes closest to the axis line through the start position, as a
        /// distance along the axis (world units).
        /// </summary>
        private float AlongAxis()
        {
            Ray ray = MouseRay();
            Vector3 direction = start.rotation * axis;
            Vector3 w = start.position - ray.origin;
            float b = Vector3.Dot(direction, ray.direction);
            return (b * Vector3.Dot(ray.direction, w) - Vector3.Dot(direction, w)) / (1 - b * b);
        }
    }
}
