/*
 * Runs the editor's scene interaction each frame by polling the button, move and drag events of
 * EditorInputInstance. Update uses those events to switch between the move, rotate and scale
 * tools, copy, paste and delete the selection, pick objects by click or drag rectangle, and keep
 * two grid objects under the camera and the handle. Start links the toolbar buttons, the
 * SelectionHandle begin/move/finish events and the Selection change event to handlers here. A
 * handle drag caches every selected object's start pose in OnHandleBeginEvent, and each move event
 * recomputes the poses from that cache. OnGUI draws the drag rectangle that UpdateDragPicker turns
 * into a selection.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TeldaLin
{
    public class EditorLogic : MonoBehaviourSingleton<EditorLogic>
    {
        public EditorInputInstance input;
        public Camera cam;
        public GameObject previewCameraPrefab;

        /// <summary>
        /// Written only by the three tool button handlers and passed on to selectionHandle.SetTool.
        /// </summary>
        public EditMode currentEditMode;
        public GameObject moveButton;
        public TextMeshProUGUI moveSnapText;
        public GameObject rotateButton;
        public TextMeshProUGUI rotateSnapText;
        public GameObject scaleButton;
        public TextMeshProUGUI scaleSnapText;

        /// <summary>
        /// Each list needs at least one entry, because the button handlers index it with the snap
        /// index. Entry 0 is the value in use while the snap label is hidden.
        /// </summary>
        public List<float> moveSnapValues = new();
        public List<float> rotateSnapValues = new();
        public List<float> scaleSnapValues = new();

        private GUIStyle dragRectStyle = new();
        /// <summary>
        /// Tint for the drag box: light blue at 0.3 alpha. OnGUI resets GUI.color to white
        /// afterwards, so later GUI drawing is not tinted.
        /// </summary>
        public Color dragRectColor = new(0f, 0.75f, 1f, 0.3f);

        public SelectionHandle selectionHandle;
        public GameObject gridUnderCam;
        public GameObject gridUnderSelectionHandle;
        public Material WireframeMaterial;
        public Material VertexColorMaterial;
        public Material HighlightMaterial;
        public Texture2D DragBackgroundTexture;

        // Selection
        public Selection selection;

        public List<GameObject> copyList = new();

        public EditorScene editorScene;
        /// <summary>
        /// These start at 0, so the first cycling click moves to entry 1 and shows its label.
        /// </summary>
        public int moveSnapIndex = 0;
        public int rotateSnapIndex = 0;
        public int scaleSnapIndex = 0;
        /// <summary>
        /// Added after the grid position is snapped, which shifts the grid objects by half a unit
        /// on x and z.
        /// </summary>
        private Vector3 gridOffset = new Vector3(0.5f, 0, 0.5f);

        // TransformHandle
        private bool global = true;
        /// <summary>
        /// Backing field for mTransform, which creates the object on first use.
        /// </summary>
        private Transform _mTransform;

        /// <summary>
        /// Handle pose recorded when a handle drag begins. Every move event measures from this
        /// pose, not from the previous move.
        /// </summary>
        private EditorTransform handleTransformOrigin;
        /// <summary>
        /// Start poses of the selected objects, stored in the same order as selection.selectionList
        /// at drag begin.
        /// </summary>
        private EditorTransform[] selectionTransformOrigin;

        /// <summary>
        /// Each link below is skipped when its reference is null. The camera falls back to a scene
        /// object named "EditorCamera" when none is assigned.
        /// </summary>
        void Start()
        {
            selection = Selection.instance;
            editorScene = EditorScene.instance;
            if (cam == null)
            {
                // used to find editor camera directly as backup if the editorlogic didn't get reference to it
                var obj = GameObject.Find("EditorCamera");
                if (obj != null)
                {
                    cam = obj.GetComponent<Camera>();
                }
            }
            if (moveButton != null)
            {
                moveButton.GetComponent<Button>().onClick.AddListener(OnMoveButtonClicked);
            }
            if (rotateButton != null)
            {
                rotateButton.GetComponent<Button>().onClick.AddListener(OnRotateButtonClicked);
            }
            if (scaleButton != null)
            {
                scaleButton.GetComponent<Button>().onClick.AddListener(OnScaleButtonClicked);
            }
            if (selectionHandle != null)
            {
                selectionHandle.OnHandleMove += OnHandleMoveEvent;
                selectionHandle.OnHandleBegin += OnHandleBeginEvent;
                selectionHandle.OnHandleFinish += OnHandleFinishEvent;
            }
            if (selection != null)
            {
                selection.OnSelectionChanged += OnSelectionChange;
            }
        }

        public void OnEnable()
        {
            // Runs before Start, so the drag box background comes from the assigned texture from
            // the first OnGUI call.
            dragRectStyle.normal.background = DragBackgroundTexture;
        }

        // Basically draw a drag rectangle on the screen
        public void OnGUI()
        {
            // The rectangle is drawn straight from dragRect, in GUI coordinates whose y runs
            // downward. UpdateDragPicker flips it before testing screen positions.
            if (!selectionHandle.InUse() && input.mouseDragEvent.isDragging)
            {
                GUI.color = dragRectColor;
                GUI.Box(input.mouseDragEvent.dragRect, "", dragRectStyle);
                GUI.color = Color.white;
            }
        }

        /// <summary>
        /// Checks if the mouse is over some gui things
        /// </summary>
        /// <returns></returns>
        public static bool CheckMouseOverGUI()
        {
            // Also returns true when there is no EventSystem, so in that case every click and drag
            // counts as over UI and is ignored.
            return UnityEngine.EventSystems.EventSystem.current == null || UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Event Handler that occurs when mouse moved
        /// </summary>
        void OnMouseMove()
        {
            if (selectionHandle.InUse()) // return if currently interacting with transform tool
            {
                return;
            }
            if (input.mouseDragEvent.isDragging) // drag drawing lasso-selection rectangle
            {
                if (CheckMouseOverGUI()) // abort if mouse is over some UI
                {
                    Debug.Log("cancel mouse drag");
                    // Cancelling sets the drag's canceled state; OnMouseUp then still refreshes
                    // the handle from the selection gathered so far.
                    input.mouseDragEvent.Cancel();
                    return;
                }
                // The selection is rebuilt on every mouse move during a drag, so it always matches
                // the current rectangle.
                UpdateDragPicker();
            }
        }

        /// <summary>
        /// Event Handler that occurs when mouse left button is up
        /// </summary>
        void OnMouseUp()
        {
            if (selectionHandle.InUse()) // return if currently interacting with transform tool
            {
                return;
            }
            else if (CheckMouseOverGUI()) // return if interacting with UI
            {
                return;
            }
            else if (input.mouseDragEvent.isDragging || input.mouseDragEvent.dragCanceled) // handle mouse drag selection results
            {
                OnSelectionChange();
            }
            else if (!input.mouseMoveEvent.moved) // ignore if mouse dragged
            {
                // The ray comes from Camera.main, not from cam, and only the editor scene's
                // children are candidates.
                GameObject go = HandleUtility.ObjectRaycast(Camera.main.ScreenPointToRay(new Vector2(input.rawMouseX, input.rawMouseY)), editorScene.GetChildren());
                if (go != null)
                {
                    // A plain click replaces the selection; holding Shift or Ctrl adds the hit
                    // object instead.
                    if (!input.shiftLeftEvent.isDown && !input.ctrlLeftEvent.isDown)
                    {
                        selection.SetSelection(go);
                    }
                    else
                    {
                        selection.AddSelection(go);
                    }
                }
                else // fail to hit anything
                {
                    if (!input.shiftLeftEvent.isDown && !input.ctrlLeftEvent.isDown)
                    {
                        selection.ClearSelection();
                    }
                    // Reached by a plain click on empty space, or by a modifier click on empty
                    // space while nothing is selected.
                    if (selection.selectionList.Count < 1)
                    {
                        selectionHandle.SetIsHidden(true);
                    }
                }
            }
        }

        void UpdateDragPicker()
        {
            Rect dragRect = input.mouseDragEvent.dragRect;
            // invert transform correction
            Rect rect = new Rect(dragRect.x, Screen.height - (dragRect.y + dragRect.height), dragRect.width, dragRect.height);
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in editorScene.GetChildren())
            {
                // An object is picked when the projection of its transform position falls inside
                // the rectangle; its size or bounds play no part.
                Vector2 p = Camera.main.WorldToScreenPoint(go.transform.position);
                if (rect.Contains(p))
                {
                    list.Add(go);
                }
            }
            // Replaces the whole selection, so Shift and Ctrl have no effect on rectangle
            // selection.
            selection.SetSelection(list);
        }

        /// <summary>
        /// Event Handler for when selected gameobjects change
        /// </summary>
        public void OnSelectionChange()
        {
            if (selection.selectionList.Count > 0)
            {
                Transform tran = selection.selectionList[0].transform;
                // The handle takes the first selected object's position and local rotation, and
                // its scale is reset to one, whatever the object's own scale is.
                selectionHandle.SetTRS(tran.position, tran.localRotation, Vector3.one);
                selectionHandle.SetIsHidden(false);
            }
            else
            {
                selectionHandle.SetIsHidden(true);
            }
        }

        /// <summary>
        /// Copy all currently selected entities
        /// </summary>
        public void OnCopySelection()
        {
            // Only references are stored; pasting clones them as they are at paste time, and
            // originals deleted before pasting are skipped.
            copyList.Clear();
            foreach (GameObject go in selection.selectionList)
            {
                copyList.Add(go);
            }
        }

        /// <summary>
        /// Pasting all copied entities
        /// </summary>
        public void OnPasteSelection()
        {
            // Returning early keeps the current selection when nothing has been copied.
            if (copyList.Count == 0)
            {
                return;
            }
            selection.ClearSelection();
            foreach (GameObject go in copyList)
            {
                if (go == null)
                {
                    continue;
                }
                // move the thing a bit to see difference when pasting
                Vector3 p = go.transform.position;
                // Shifts each clone 2 units along x before snapping with the move snap value, so
                // pasted objects do not sit exactly on their originals.
                p.x += 2.0f;
                GameObject clone = EditorScene.instance.Instantiate(go, SnapUtility.Snap(p, SelectionHandle.positionSnapValue), go.transform.rotation);
                clone.name = go.name;
                TrackElementList.instance.OnTrackElementAdded(clone);
                // After the loop the selection holds exactly the clones made, one for each copied
                // object that still exists.
                Selection.instance.AddSelection(clone);
            }
            // Both lists are refreshed once after all clones are added, not once per clone.
            TrackElementList.instance.UpdateContents();
            GateList.instance.UpdateContents();
        }

        /// <summary>
        /// Deleting all currently selected entities
        /// </summary>
        public void OnDeleteSelection()
        {
            // Takes a snapshot first, so the removal calls, which may change selectionList, do not
            // run while that list is being iterated.
            var list = new List<GameObject>();

            foreach (var go in selection.selectionList)
            {
                list.Add(go);
            }

            foreach (var go in list)
            {
                Selection.instance.RemoveSelection(go);
                EditorScene.instance.RemoveInstance(go);
            }

            Selection.instance.ClearSelection();
            TrackElementList.instance.UpdateContents();
            GateList.instance.UpdateContents();
        }

        void Update()
        {
            // W, E and R act on key release, and the else-if chain lets at most one tool switch
            // happen per frame, with W first.
            if (input.rawRightClick < 0.5f) // otherwise it will switch back and forth
            {
                if (input.wEvent.OnUp)
                {
                    OnMoveButtonClicked();
                }
                else if (input.eEvent.OnUp)
                {
                    OnRotateButtonClicked();
                }
                else if (input.rEvent.OnUp)
                {
                    OnScaleButtonClicked();
                }
            }
            // Fires when the combined Ctrl+C press ends, which is when either key is released.
            if (input.copyEvent.OnUp)
            {
                OnCopySelection();
            }
            if (input.pasteEvent.OnUp)
            {
                OnPasteSelection();
            }
            // Release is handled before movement in the same frame, so a click is resolved before
            // any drag update in that frame.
            if (input.mouseLeftEvent.OnUp)
            {
                OnMouseUp();
            }
            if (input.mouseMoveEvent.moved)
            {
                OnMouseMove();
            }
            if (input.deleteEvent.OnUp)
            {
                OnDeleteSelection();
            }

            // update grid position
            Vector3 p = SnapUtility.Snap(cam.transform.position, 10f);
            p.y = 0f;
            gridUnderCam.transform.position = p + gridOffset;
            p = SnapUtility.Snap(selectionHandle.transform.position, 10f);
            p.y = 0f;
            gridUnderSelectionHandle.transform.position = p + gridOffset;
        }

        /// <summary>
        /// Example:
        /// moveButton, moveSnapText, moveSnapValues, moveSnapIndex
        /// 
        /// Shared helper to cycle the move, rotate and scale snap indexes
        /// </summary>
        /// <param name="button"></param>
        /// <param name="text"></param>
        /// <param name="snapValues"></param>
        /// <param name="snapIndex"></param>
        void handleSnapValue(GameObject button, TextMeshProUGUI text, ref List<float> snapValues, ref int snapIndex)
        {
            // The index advances only when the button's toggle icon is active at click time.
            // Otherwise the stored index is kept. Example with three values: 0 becomes 1 and the
            // label shows values[1]; 2 wraps to 0 and the label is hidden.
            if (button.GetComponent<IconToggle>().toggleIcon.activeInHierarchy)
            {
                // only works if the icon is activated
                ++snapIndex;
                if (snapIndex >= snapValues.Count)
                {
                    snapIndex = 0;
                }
                if (snapIndex == 0)
                {
                    text.enabled = false;
                }
                else
                {
                    text.text = snapValues[snapIndex].ToString();
                    text.enabled = true;
                }
            }
        }

        public void OnMoveButtonClicked()
        {
            handleSnapValue(moveButton, moveSnapText, ref moveSnapValues, ref moveSnapIndex);
            // Read after cycling, so the handle's static snap value always matches the label state
            // that was just set.
            SelectionHandle.positionSnapValue = moveSnapValues[moveSnapIndex];
            currentEditMode = EditMode.MOVE;
            selectionHandle.SetTool(currentEditMode);
            moveButton.GetComponent<IconToggle>().Show();
            rotateButton.GetComponent<IconToggle>().Hide();
            scaleButton.GetComponent<IconToggle>().Hide();
        }

        public void OnRotateButtonClicked()
        {
            handleSnapValue(rotateButton, rotateSnapText, ref rotateSnapValues, ref rotateSnapIndex);
            SelectionHandle.rotationSnapValue = rotateSnapValues[rotateSnapIndex];
            currentEditMode = EditMode.ROTATE;
            selectionHandle.SetTool(currentEditMode);
            moveButton.GetComponent<IconToggle>().Hide();
            rotateButton.GetComponent<IconToggle>().Show();
            scaleButton.GetComponent<IconToggle>().Hide();
        }

        public void OnScaleButtonClicked()
        {
            handleSnapValue(scaleButton, scaleSnapText, ref scaleSnapValues, ref scaleSnapIndex);
            SelectionHandle.scaleSnapValue = scaleSnapValues[scaleSnapIndex];
            currentEditMode = EditMode.SCALE;
            selectionHandle.SetTool(currentEditMode);
            moveButton.GetComponent<IconToggle>().Hide();
            rotateButton.GetComponent<IconToggle>().Hide();
            scaleButton.GetComponent<IconToggle>().Show();
        }

        /// <summary>
        /// Lazily creates an empty GameObject named "Handle Transform Parent" that serves as a
        /// temporary pivot during global handle moves. It is created again if it has been
        /// destroyed.
        /// </summary>
        private Transform mTransform
        {
            get
            {
                if (_mTransform == null)
                {
                    _mTransform = new GameObject().transform;
                    _mTransform.name = "Handle Transform Parent";
                }
                return _mTransform;
            }
        }

        /// <summary>
        /// Must run before any move event, because OnHandleMoveEvent reads both the origin and the
        /// cache. The cache is indexed by selection order, so it only matches while the selection
        /// stays unchanged during the drag.
        /// </summary>
        private void OnHandleBeginEvent(EditorTransform transform)
        {
            Debug.Log("OnHandleBeginEvent");
            handleTransformOrigin = transform;
            CacheSelectionTransforms();
        }

        private void OnHandleMoveEvent(EditorTransform transform)
        {
            Debug.Log("OnHandleMoveEvent");
            // The delta is used only by the non-global branch below.
            EditorTransform deltaTransform = transform - handleTransformOrigin;
            if (global)
            {
                // Places the pivot at the start pose, restores each object to its cached start
                // pose and parents it to the pivot. Moving the pivot to the new handle pose then
                // carries every object rigidly, so rotation and scale happen about the handle.
                // Restoring the original parents keeps the resulting world poses, and because each
                // event starts again from the cached poses, repeated moves do not accumulate
                // error.
                mTransform.SetTRS(handleTransformOrigin);

                Transform[] parents = new Transform[selection.selectionList.Count];
                for (var i = 0; i < selection.selectionList.Count; i++)
                {
                    GameObject go = selection.selectionList[i];
                    go.transform.SetTRS(selectionTransformOrigin[i]);
                    parents[i] = go.transform.parent;
                    go.transform.parent = mTransform;
                }
                mTransform.SetTRS(transform);
                for (var i = 0; i < selection.selectionList.Count; i++)
                {
                    selection.selectionList[i].transform.parent = parents[i];
                }
            }
            else
            {
                for (var i = 0; i < selection.selectionList.Count; i++)
                {
                    // Each object gets its own start pose plus the same handle delta, without
                    // pivoting around the handle.
                    selection.selectionList[i].transform.SetTRS(selectionTransformOrigin[i] + deltaTransform);
                }
            }
        }

        private void OnHandleFinishEvent()
        {
            Debug.Log("OnHandleFinishEvent");
        }

        /// <summary>
        /// Reallocated on every handle begin, so its length always equals the selection size at
        /// that moment.
        /// </summary>
        private void CacheSelectionTransforms()
        {
            int count = selection.selectionList.Count;
            selectionTransformOrigin = new EditorTransform[count];
            for (int i = 0; i < count; i++)
            {
                selectionTransformOrigin[i] = new EditorTransform(selection.selectionList[i].transform);
            }
        }

        public void OnExit()
        {
            // Hands control to TrackLoader to load the main menu.
            TrackLoader.instance.LoadMainMenu();
        }
    }
}
