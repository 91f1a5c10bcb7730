/*
 * Turns Input System callbacks into float fields and per-frame button state for the editor. The
 * On... handlers receive InputAction callbacks and write raw values through three helpers:
 * ButtonActionRaw copies the callback's float, ButtonAction stores 1 on Performed and 0 on
 * Canceled, and Vector2DAction splits a 2D value into two fields. Every frame, Update feeds those
 * fields, thresholded at 0.5, into the public event objects, which EditorLogic then polls.
 * Enabling and disabling the component switches only the action map named "Editor".
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace TeldaLin
{
    /// <summary>
    /// Tracks ButtonEvents and mouse input coming from the InputSystem
    /// </summary>
    public class EditorInputInstance : MonoBehaviour
    {
        /// <summary>
        /// May be null; OnEnable and OnDisable then do nothing, and the raw fields change only when
        /// the handlers are called.
        /// </summary>
        [SerializeField] public PlayerInput input;
        public float rawUpDown;
        public float rawLeftRight;
        public float rawMouseX;
        public float rawMouseY;
        public float rawMouseDeltaX;
        public float rawMouseDeltaY;
        /// <summary>
        /// Stays false until the first position callback arrives and is not reset afterwards, not
        /// even when the component is disabled.
        /// </summary>
        bool mousePosRead = false;
        public float rawLeftClick;
        public float rawMiddleClick;
        public float rawRightClick;
        public float rawScrollX;
        public float rawScrollY;
        public float rawQ;
        public float rawW;
        public float rawE;
        public float rawR;

        public float rawCtrl;
        public float rawShift;
        public float rawAlt;
        public float rawC;
        public float rawV;
        public float rawDelete;

        // define events to monitor the buttons
        public MoveEvent mouseMoveEvent = new MoveEvent();
        public DragEvent mouseDragEvent = new DragEvent();
        public ButtonEvent mouseLeftEvent = new ButtonEvent();
        public ButtonEvent wEvent = new ButtonEvent();
        public ButtonEvent eEvent = new ButtonEvent();
        public ButtonEvent rEvent = new ButtonEvent();
        public ButtonEvent altLeftEvent = new ButtonEvent();
        public ButtonEvent shiftLeftEvent = new ButtonEvent();
        public ButtonEvent ctrlLeftEvent = new ButtonEvent();
        public ButtonEvent cEvent = new ButtonEvent();
        public ButtonEvent vEvent = new ButtonEvent();
        public ButtonEvent deleteEvent = new ButtonEvent();
        public ButtonEvent copyEvent = new ButtonEvent();
        public ButtonEvent pasteEvent = new ButtonEvent();

        /// <summary>
        /// Enables every action map whose name is exactly "Editor"; other maps in the same asset
        /// keep whatever state they had.
        /// </summary>
        public void OnEnable()
        {
            if (input != null)
            {
                foreach (var action in input.actions.actionMaps)
                {
                    if (action.name == "Editor")
                    {
                        action.Enable();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnEnable by disabling only the "Editor" maps, so any raw field keeps the last
        /// value it received before the disable.
        /// </summary>
        public void OnDisable()
        {
            if (input != null)
            {
                foreach (var action in input.actions.actionMaps)
                {
                    if (action.name == "Editor")
                    {
                        action.Disable();
                    }
                }
            }
        }

        private void Start()
        {
        }

        /// <summary>
        /// Converts each raw float to pressed or not with a 0.5 threshold, so a raw 0.4 counts as
        /// up and 0.6 as down. mouseLeftEvent is updated before mouseDragEvent because the drag
        /// takes that event as input and must see this frame's click state.
        /// </summary>
        void updateInput()
        {
            mouseLeftEvent.Update(rawLeftClick > 0.5f);
            mouseDragEvent.Update(mouseLeftEvent, new Vector2(rawMouseX, rawMouseY));
            mouseMoveEvent.Update(new Vector2(rawMouseX, rawMouseY));
            altLeftEvent.Update(rawAlt > 0.5f);
            shiftLeftEvent.Update(rawShift > 0.5f);
            ctrlLeftEvent.Update(rawCtrl > 0.5f);
            wEvent.Update(rawW > 0.5f);
            eEvent.Update(rawE > 0.5f);
            rEvent.Update(rawR > 0.5f);

            cEvent.Update(rawC > 0.5f);
            vEvent.Update(rawV > 0.5f);
            deleteEvent.Update(rawDelete > 0.5f);
            // Copy and paste are true only while both keys are above the threshold in the same
            // frame, so releasing either key ends the combined press.
            copyEvent.Update(rawC > 0.5f && rawCtrl > 0.5f);
            pasteEvent.Update(rawV > 0.5f && rawCtrl > 0.5f);
        }

        void Update()
        {
            updateInput();
        }

        /// <summary>
        /// Basic thing to get the float value of sent from InputSystem
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        void ButtonActionRaw(ref float value, InputAction.CallbackContext context)
        {
            // Copies the callback value in every phase, so analog amounts pass through unchanged
            // and the 0.5 threshold is applied later, in updateInput.
            value = context.ReadValue<float>();
        }

        /// <summary>
        /// Basic thing to get the pressed and released state
        /// </summary>
        /// <param name="value"></param>
        /// <param name="context"></param>
        void ButtonAction(ref float value, InputAction.CallbackContext context)
        {
            // Phases other than Performed and Canceled, such as Started, leave the stored value as
            // it was.
            switch (context.phase)
            {
                case InputActionPhase.Performed:
                    value = 1.0f;
                    break;
                case InputActionPhase.Canceled:
                    value = 0.0f;
                    break;
            }
        }

        /// <summary>
        /// This function writes the Vector2 of the input into two floats
        /// 
        /// The vector2d is obtained using
        /// context.ReadValue<Vector2>()
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <param name="context"></param>
        void Vector2DAction(ref float vec1, ref float vec2, InputAction.CallbackContext context)
        {
            // The x component goes into the first field and y into the second, in the order the
            // caller passes them.
            Vector2 vec = context.ReadValue<Vector2>();
            vec1 = vec.x;
            vec2 = vec.y;
        }

        /// <summary>
        /// This function is called once the navigate input is triggered
        /// </summary>
        /// <param name="context"></param>
        public void OnNavigate(InputAction.CallbackContext context)
        {
            // Horizontal x goes into rawLeftRight and vertical y into rawUpDown; no event object
            // is built from either value.
            Vector2DAction(ref rawLeftRight, ref rawUpDown, context);
        }

        public void OnMousePos(InputAction.CallbackContext context)
        {
            // The delta is the change between two position callbacks, not per frame: two callbacks
            // in one frame leave only the last step. The first callback has no step.
            var oldX = rawMouseX;
            var oldY = rawMouseY;
            Vector2DAction(ref rawMouseX, ref rawMouseY, context);
            rawMouseDeltaX = mousePosRead ? rawMouseX - oldX : 0;
            rawMouseDeltaY = mousePosRead ? rawMouseY - oldY : 0;
            mousePosRead = true;
        }

        void OnPostRender()
        {
            // Zeroes the deltas after rendering, so a step recorded by OnMousePos does not keep
            // reporting motion in later frames when no new position arrives.
            rawMouseDeltaX = 0;
            rawMouseDeltaY = 0;
        }

        public void OnMouseDelta(InputAction.CallbackContext context)
        {
        }

        public void OnLeftClick(InputAction.CallbackContext context)
        {
            // Stores the raw value rather than the phase, so rawLeftClick follows the button's
            // current amount. EditorLogic compares rawRightClick against 0.5 directly.
            ButtonActionRaw(ref rawLeftClick, context);
        }

        public void OnMiddleClick(InputAction.CallbackContext context)
        {
            ButtonActionRaw(ref rawMiddleClick, context);
        }

        public void OnRightClick(InputAction.CallbackContext context)
        {
            ButtonActionRaw(ref rawRightClick, context);
        }

        public void OnScroll(InputAction.CallbackContext context)
        {
            Vector2DAction(ref rawScrollX, ref rawScrollY, context);
        }

        public void OnQ(InputAction.CallbackContext context)
        {
            // rawQ is only stored; updateInput builds no event from it, so any code that needs it
            // must read the field.
            ButtonAction(ref rawQ, context);
        }

        public void OnW(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawW, context);
        }

        public void OnE(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawE, context);
        }


        public void OnR(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawR, context);
        }

        public void OnCtrl(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawCtrl, context);
        }

        public void OnShift(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawShift, context);
        }

        public void OnAlt(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawAlt, context);
        }

        public void OnC(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawC, context);
        }

        public void OnV(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawV, context);
        }


        public void OnDelete(InputAction.CallbackContext context)
        {
            ButtonAction(ref rawDelete, context);
        }
    }
}
