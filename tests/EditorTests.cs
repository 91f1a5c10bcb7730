/*
 * xUnit tests drive the track editor and the main-menu track list through their input callbacks
 * and the engine's frame loop, then check selection, tools, snapping, clipboard, grids and the
 * track loader's fields. Each test starts the host itself, and most open the editor on Host.Track
 * through Editor(), which runs two frames and returns the editor scene's children in order. Input
 * goes in as InputAction.CallbackContext values: P builds a performed context, Up a cancelled one
 * with value 0, and every input helper runs frames after its callback so the asserts see the
 * result. Screen points come from Camera.main.WorldToScreenPoint, so clicks land where the objects
 * are drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TeldaLin.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace TeldaLin.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Cancelled with value 0: the helpers send it as the release, and tests also use it to let
        /// go of Ctrl, Shift and the right button.
        /// </summary>
        static readonly InputAction.CallbackContext Up = new(0f, InputActionPhase.Canceled);

        /// <summary>
        /// Read anew on each use rather than cached.
        /// </summary>
        static EditorInputInstance In => EditorLogic.instance.input;

        static InputAction.CallbackContext P(object value, InputActionPhase phase = InputActionPhase.Performed) => new(value, phase);

        static Vector2 At(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// Two frames follow each input helper; the raw-value test calls Run(1) where it checks
        /// what a single frame clears.
        /// </summary>
        static void Run(int frames = 2)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>
        /// Order matters to the tests: index 0 is TrackStart, 1 to 3 the gates and 4 the
        /// RepairGate, as EditorLoadsTheTrackOrAnEmptyScene asserts.
        /// </summary>
        static List<GameObject> Editor()
        {
            Host.Start();
            Host.Load(SceneMode.Editor, Host.Track);
            Run();
            return EditorScene.instance.children.ToList();
        }

        static void Mouse(Vector2 at)
        {
            In.OnMousePos(P(at));
            Run();
        }

        static void Left(bool down)
        {
            In.OnLeftClick(down ? P(1f) : Up);
            Run();
        }

        /// <summary>
        /// Shift is set before the mouse moves and let go after the release, so a shift-click adds
        /// to the selection without Shift staying held for later steps.
        /// </summary>
        static void Click(Vector2 at, bool shift = false)
        {
            In.OnShift(shift ? P(1f) : Up);
            Mouse(at);
            Left(true);
            Left(false);
            In.OnShift(Up);
        }

        static void Key(Action<InputAction.CallbackContext> key)
        {
            key(P(1f));
            Run();
            key(Up);
            Run();
        }

        /// <summary>
        /// Allows a distance of 0.01, since these positions come from screen-space drags and float
        /// maths.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.01f);
        }

        [Fact]
        public void MenuTrackListShowsFiltersAndSelectsTracks()
        {
            Host.Start();
            // A user track in the persistent data folder for the empty level; the list shows it as
            // Mine, ahead of the bundled Loop.
            string dir = Path.Combine(Application.persistentDataPath, "levels", Scenes.EmptyLevel);
            Directory.CreateDirectory(dir);
            File.Copy(Host.Track, Path.Combine(dir, "Mine.track"));
            MainMenuTrackList list = Host.Find<MainMenuTrackList>("CanvasMainMenu");
            TrackSelectionData clicked = null;
            list.OnClicked = d => clicked = d;
            Func<MainMenuTrackButton[]> rows = () => GameObject.Find("TrackListContent").GetComponentsInChildren<MainMenuTrackButton>();

            TrackLoader.instance.SetMode(SceneMode.LocalTimeRace);
            list.SetScene(Scenes.EmptyLevel, Scenes.EmptyLevelId);
            Run();
            Assert.Equal(new[] { "Mine", "Loop" }, rows().Select(r => r.data.name));
            // The filter waits: two rows remain 0.6 s after "Lo" although "L" alone would already
            // drop Mine, and only a further 0.6 s narrows the list to Loop.
            list.OnTrackNameFilterChanged("L");
            Engine.Frame(0.6f);
            list.OnTrackNameFilterChanged("Lo");
            Engine.Frame(0.6f);
            Assert.Equal(2, rows().Length);
            Engine.Frame(0.6f);
            Assert.Equal("Loop", rows().Single().data.name);

            // In editor mode the same scene lists the user's track and a NEW entry flagged
            // isEditorNew, without Loop; the filter is cleared first so it hides nothing.
            TrackLoader.instance.SetMode(SceneMode.Editor);
            list.OnTrackNameFilterChanged("");
            list.SetScene(Scenes.EmptyLevel, Scenes.EmptyLevelId);
            Run();
            MainMenuTrackButton[] r = rows();
            Assert.Equal(new[] { "Mine", "NEW" }, r.Select(b => b.data.name));
            Assert.True(r[1].data.isEditorNew);
            // A row's click hands its data to OnClicked and leaves the selection icon on that row
            // only.
            r[0].button.onClick.Invoke();
            Assert.Same(r[0].data, clicked);
            r[1].button.onClick.Invoke();
            Assert.Same(r[1].data, clicked);
            Assert.Equal((false, true), (r[0].selectionIcon.activeSelf, r[1].selectionIcon.activeSelf));
        }

        [Fact]
        public void EditorLoadsTheTrackOrAnEmptyScene()
        {
            Host.Start();
            Host.Load(SceneMode.Editor, Host.Track);
            InstancesHelper helper = Host.Find<InstancesHelper>("InstancesHelper");
            // Editor mode shows only the editor instance; race and quad stay inactive.
            Assert.Equal((true, false, false), (helper.editor.activeSelf, helper.race.activeSelf, helper.quad.activeSelf));
            Assert.Equal(new[] { "TrackStart", "Gate", "Gate", "Gate", "RepairGate" }, EditorScene.instance.children.Select(g => g.name));
            Assert.Equal(new Vector3(30, 2, 60), EditorScene.instance.gates[1].transform.position);
            // One element-list row per child (5) and one gate-list row per gate (3).
            Assert.Equal((5, 3), (TrackElementList.instance.contentList.transform.childCount, GateList.instance.contentList.transform.childCount));

            // Without a track path the editor scene comes up empty.
            Host.Load(SceneMode.Editor);
            Assert.Empty(EditorScene.instance.children);
        }

        [Fact]
        public void LoaderSettersWaitForTheLoadAndClearResets()
        {
            Host.Start();
            TrackLoader l = TrackLoader.instance;
            l.SetTrackName("A");
            l.SetRoomName("R");
            l.LoadMainMenu();
            // While the menu load runs, these setters and Clear show no effect yet: the asserted
            // values are those set before or by LoadMainMenu, and only the quad config takes "q".
            l.SetMode(SceneMode.Editor);
            l.SetSceneName("X");
            l.SetSceneId(5);
            l.SetTrackName("B");
            l.SetTrackPath("p");
            l.SetTrackId(3);
            l.SetRoomName("S");
            l.SetRoomPassword("pw");
            l.SetRoomId(7);
            l.SetQuadConfig("q");
            l.Clear();
            Assert.Equal((SceneMode.MainMenu, "EmptyLevel", -1, "A", "", -1, "R", "", -1, "q"),
                (l.sceneMode, l.sceneToLoad, l.sceneIdToLoad, l.trackNameToLoad, l.trackPathToLoad, l.trackIdToLoad, l.roomName, l.roomPassword, l.roomIdToJoin, l.quadConfigToLoad));

            // Once loading ends Clear takes effect: mode None, names and quad config empty, scene
            // back to EmptyLevel with id -1.
            Assert.True(Scenes.RunUntil(() => !l.loading));
            l.SetSceneName("X");
            l.SetTrackPath("p");
            l.Clear();
            Assert.Equal((SceneMode.None, "EmptyLevel", -1, "", "", "", ""),
                (l.sceneMode, l.sceneToLoad, l.sceneIdToLoad, l.trackNameToLoad, l.trackPathToLoad, l.roomName, l.quadConfigToLoad));
        }

        [Fact]
        public void ClickShiftClickEmptyClickAndDragBoxSelect()
        {
            List<GameObject> c = Editor();
            List<GameObject> sel = Selection.instance.selectionList;
            // c[1] and c[2] are the first two gates; axis is the move handle's x axis, whose
            // parent sits at the selection.
            GameObject g0 = c[1], g1 = c[2], axis = EditorLogic.instance.selectionHandle.xAxis.gameObject;
            Click(At(g0.transform.position));
            Assert.Equal(new[] { g0 }, sel);
            Assert.True(axis.activeSelf);
            Assert.Equal(g0.transform.position, axis.transform.parent.position);
            Click(At(g1.transform.position), true);
            Assert.Equal(new[] { g0, g1 }, sel);
            // An empty spot on the 800 by 600 screen; clicking it clears the selection and hides
            // the handle.
            Click(new Vector2(20, 580));
            Assert.Empty(sel);
            Assert.False(axis.activeSelf);
            Click(At(g0.transform.position));
            Assert.Equal(new[] { g0 }, sel);

            // Box select from 20 px before g0 to 20 px past g1 on both axes takes both while the
            // button is still down; the handle shows again on release.
            Vector2 a = At(g0.transform.position), b = At(g1.transform.position), d = new Vector2(20, 20);
            Mouse(a - d);
            Left(true);
            Mouse(b + d);
            Assert.Equal(new[] { g0, g1 }, sel);
            Left(false);
            Assert.True(axis.activeSelf);

            // A box over g0 alone selects it; with the pointer over UI the next move cancels the
            // drag, so the selection stays g0 though the box would now reach g1.
            Mouse(a - d);
            Left(true);
            Mouse(a + d);
            Assert.Equal(new[] { g0 }, sel);
            Engine.pointerOverUI = true;
            Mouse(b + d);
            Assert.True(In.mouseDragEvent.dragCanceled && !In.mouseDragEvent.isDragging);
            Left(false);
            Engine.pointerOverUI = false;
            Assert.Equal(new[] { g0 }, sel);
        }

        [Fact]
        public void ToolButtonsAndKeysSwitchToolsAndCycleSnap()
        {
            Editor();
            EditorLogic logic = EditorLogic.instance;
            GameObject moveIcon = logic.moveButton.GetComponent<IconToggle>().toggleIcon;
            GameObject rotateIcon = logic.rotateButton.GetComponent<IconToggle>().toggleIcon;
            Button move = logic.moveButton.GetComponent<Button>();
            // E switches to rotate; the move button returns to move with snap 0 and its text
            // hidden, and pressing it again in move mode steps the snap to 0.5.
            Key(In.OnE);
            Assert.Equal((false, true, EditMode.ROTATE), (moveIcon.activeSelf, rotateIcon.activeSelf, logic.currentEditMode));
            move.onClick.Invoke();
            Assert.Equal((true, false, EditMode.MOVE, 0f, false), (moveIcon.activeSelf, rotateIcon.activeSelf, logic.currentEditMode, SelectionHandle.positionSnapValue, logic.moveSnapText.enabled));
            move.onClick.Invoke();
            Assert.Equal((0.5f, "0.5", true), (SelectionHandle.positionSnapValue, logic.moveSnapText.text, logic.moveSnapText.enabled));
            // W in move mode steps the snap too: 0.5 to 1, then two more presses bring it back to
            // 0 with the text hidden, a cycle of four values.
            Key(In.OnW);
            Assert.Equal((1f, "1"), (SelectionHandle.positionSnapValue, logic.moveSnapText.text));
            Key(In.OnW);
            Key(In.OnW);
            Assert.Equal((0f, false), (SelectionHandle.positionSnapValue, logic.moveSnapText.enabled));

            // While the right button is held, E does not switch tools; after release it does.
            In.OnRightClick(P(1f));
            Key(In.OnE);
            Assert.Equal((EditMode.MOVE, false), (logic.currentEditMode, rotateIcon.activeSelf));
            In.OnRightClick(Up);
            Key(In.OnE);
            Assert.Equal((EditMode.ROTATE, true), (logic.currentEditMode, rotateIcon.activeSelf));
        }

        [Fact]
        public void CopyPastesSnappedClonesAndDeleteRemovesThem()
        {
            List<GameObject> c = Editor();
            // Three presses of the move button set the snap step used here; the pasted copies of
            // (0.3, 2, 30) and (30, 2, 60) land at (2, 2, 30) and (32, 2, 60).
            for (int i = 0; i < 3; i++)
            {
                EditorLogic.instance.moveButton.GetComponent<Button>().onClick.Invoke();
            }
            c[1].transform.position = new Vector3(0.3f, 2, 30);
            Click(At(c[1].transform.position));
            // Ctrl held while clicking c[2] adds it to the selection and stays held through the C
            // and V strokes.
            In.OnCtrl(P(1f));
            Click(At(c[2].transform.position));
            Key(In.OnC);
            Key(In.OnV);
            In.OnCtrl(Up);
            Run();
            Func<(int, int, int, int)> counts = () => (EditorScene.instance.children.Count, EditorScene.instance.gates.Count,
                TrackElementList.instance.contentList.transform.childCount, GateList.instance.contentList.transform.childCount);
            List<GameObject> clones = Selection.instance.selectionList.ToList();
            // Clones follow the five loaded objects in the scene and become the new selection.
            Assert.Equal(EditorScene.instance.children.Skip(5), clones);
            Assert.Equal(new[] { new Vector3(2, 2, 30), new Vector3(32, 2, 60) }, clones.Select(g => g.transform.position));
            // Counts are children, gates, element-list rows and gate-list rows; the two clones add
            // two to each.
            Assert.Equal((7, 5, 7, 5), counts());

            // Delete removes the clones from the selection, scene and both lists, back to the
            // loaded counts.
            Key(In.OnDelete);
            Assert.Empty(Selection.instance.selectionList);
            Assert.All(clones, g => Assert.True(g == null));
            Assert.Equal((5, 3, 5, 3), counts());

            // After c[1] is deleted, pasting the earlier clipboard makes a copy of c[2] only, so
            // the totals return to 5, 3, 5, 3.
            Click(At(c[1].transform.position));
            Key(In.OnDelete);
            In.OnCtrl(P(1f));
            Key(In.OnV);
            In.OnCtrl(Up);
            Assert.Equal(new[] { new Vector3(32, 2, 60) }, Selection.instance.selectionList.Select(g => g.transform.position));
            Assert.Equal((5, 3, 5, 3), counts());
        }

        [Fact]
        public void HandleDragMovesAndRotatesTheSelectionAboutIt()
        {
            List<GameObject> c = Editor();
            GameObject g0 = c[1], g1 = c[2];
            Key(In.OnW);
            Click(At(g0.transform.position));
            Click(At(g1.transform.position), true);
            // Dragging from one unit along x of g0 to six units moves both selected gates by 5 in
            // x.
            Mouse(At(new Vector3(1, 2, 30)));
            Left(true);
            Mouse(At(new Vector3(6, 2, 30)));
            Left(false);
            Near(new Vector3(5, 2, 30), g0.transform.position);
            Near(new Vector3(35, 2, 60), g1.transform.position);

            Key(In.OnE);
            // In rotate mode a drag from one unit above g0, 90 px to the right, gives a quarter
            // turn about y around g0: g0 stays put but faces +x, and g1 swings from (35, 2, 60) to
            // (35, 2, 0).
            Vector2 y = At(new Vector3(5, 3, 30));
            Mouse(y);
            Left(true);
            Mouse(y + new Vector2(90, 0));
            Left(false);
            Near(new Vector3(5, 2, 30), g0.transform.position);
            Near(Vector3.right, g0.transform.forward);
            Near(new Vector3(35, 2, 0), g1.transform.position);
        }

        [Fact]
        public void GridsFollowCameraAndHandleAndExitLoadsTheMenu()
        {
            List<GameObject> c = Editor();
            EditorLogic logic = EditorLogic.instance;
            c[2].transform.position = new Vector3(33, 2, 57);
            Click(At(c[2].transform.position));
            // The expected grids fit x and z rounded to the nearest 10 plus 0.5 at y 0: camera
            // (14, -26) gives (10.5, -29.5), selection (33, 57) gives (30.5, 60.5).
            logic.cam.transform.position = new Vector3(14, 30, -26);
            Run();
            Assert.Equal(new Vector3(10.5f, 0, -29.5f), logic.gridUnderCam.transform.position);
            Assert.Equal(new Vector3(30.5f, 0, 60.5f), logic.gridUnderSelectionHandle.transform.position);

            // OnExit sets loading at once; the test waits for it to clear before looking for the
            // main-menu canvas.
            logic.OnExit();
            Assert.True(TrackLoader.instance.loading);
            Assert.True(Scenes.RunUntil(() => !TrackLoader.instance.loading));
            Assert.NotNull(GameObject.Find("CanvasMainMenu"));
        }

        [Fact]
        public void InputCallbacksReachRawValuesAndToggleOnlyTheEditorMap()
        {
            Editor();
            EditorInputInstance i = In;
            // Deltas are the change between the last two positions, (110, 190) minus (100, 200),
            // and one frame sets them back to 0.
            i.OnNavigate(P(new Vector2(0.5f, -1)));
            i.OnMousePos(P(new Vector2(100, 200)));
            i.OnMousePos(P(new Vector2(110, 190)));
            i.OnLeftClick(P(0.7f));
            i.OnRightClick(P(1f));
            Assert.Equal((0.5f, -1f, 110f, 190f, 10f, -10f, 0.7f, 1f),
                (i.rawLeftRight, i.rawUpDown, i.rawMouseX, i.rawMouseY, i.rawMouseDeltaX, i.rawMouseDeltaY, i.rawLeftClick, i.rawRightClick));
            Run(1);
            Assert.Equal((0f, 0f), (i.rawMouseDeltaX, i.rawMouseDeltaY));

            Action<InputAction.CallbackContext>[] keys = { i.OnQ, i.OnW, i.OnE, i.OnR, i.OnCtrl, i.OnShift, i.OnAlt, i.OnC, i.OnV, i.OnDelete };
            Func<float[]> raw = () => new[] { i.rawQ, i.rawW, i.rawE, i.rawR, i.rawCtrl, i.rawShift, i.rawAlt, i.rawC, i.rawV, i.rawDelete };
            // Each key sets only its own raw value, so after the k-th press the first k+1 read 1.
            for (int k = 0; k < keys.Length; k++)
            {
                keys[k](P(1f));
                Assert.Equal(Enumerable.Range(0, keys.Length).Select(j => j <= k ? 1f : 0f), raw());
            }
            // Started callbacks with value 0 leave every raw value at 1.
            Array.ForEach(keys, key => key(P(0f, InputActionPhase.Started)));
            Assert.All(raw(), v => Assert.Equal(1f, v));
            Run(1);
            i.OnC(Up);
            Run(1);
            // The copy event reports OnUp once C is released and a frame has run.
            Assert.True(i.copyEvent.OnUp);
            Array.ForEach(keys, key => key(Up));
            Assert.All(raw(), v => Assert.Equal(0f, v));

            // Disabling the component turns off the Editor map only; the Race map enabled from
            // outside stays on, and re-enabling restores Editor without touching Race.
            InputActionMap editor = i.input.actions.actionMaps.Find(m => m.name == "Editor");
            InputActionMap race = i.input.actions.actionMaps.Find(m => m.name == "Race");
            Assert.True(editor.enabled);
            race.Enable();
            i.enabled = false;
            Assert.Equal((false, true), (editor.enabled, race.enabled));
            race.Disable();
            i.enabled = true;
            Assert.Equal((true, false), (editor.enabled, race.enabled));
        }
    }
}
