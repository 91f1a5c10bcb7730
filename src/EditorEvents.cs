using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// A button's state, fed once a frame: OnDown and OnUp are true for one Update after the
    /// press or release.
    /// </summary>
    public class ButtonEvent
    {
        public bool isDown;
        public bool OnDown;
        public bool OnUp;

        public void Update(bool pressed)
        {
            OnDown = pressed && !isDown;
            OnUp = !pressed && isDown;
            isDown = pressed;
        }
    }

    /// <summary>
    /// moved is true when the position changed since the last Update.
    /// </summary>
    public class MoveEvent
    {
        public bool moved;
        private Vector2 lastPosition;

        public void Update(Vector2 position)
        {
            moved = position != lastPosition;
            lastPosition = position;
        }
    }

    /// <summary>
    /// A drag of the mouse with a button held. isDragging stays true through the release frame and
    /// ends on the frame after it; dragRect is in GUI coordinates (y down from the top).
    /// </summary>
    public class DragEvent
    {
        public bool isDragging;
        public bool dragCanceled;
        public Rect dragRect;
        /// <summary>
        /// Pixels the mouse must leave the press point by before a press becomes a drag.
        /// </summary>
        private const float threshold = 5f;
        private Vector2 start;

        public void Update(ButtonEvent button, Vector2 position)
        {
            if (button.OnDown)
            {
                start = position;
                dragCanceled = false;
            }
            if (button.isDown && !dragCanceled && (position - start).magnitude > threshold)
            {
                isDragging = true;
            }
            else if (!button.isDown && !button.OnUp)
            {
                isDragging = false;
            }
            if (isDragging)
            {
                float maxY = Mathf.Max(start.y, position.y);
                dragRect = new Rect(Mathf.Min(start.x, position.x), Screen.height - maxY, Mathf.Abs(position.x - start.x), Mathf.Abs(position.y - start.y));
            }
        }

        /// <summary>
        /// Ends the drag; dragCanceled stays set until the next press.
        /// </summary>
        public void Cancel()
        {
            isDragging = false;
            dragCanceled = true;
        }
    }
}
