/*
 * Exercises the drag components by calling their pointer handlers directly with hand-built
 * PointerEventData. DragableContainer is checked to spawn a dragged copy under the canvas and to
 * report the drop container. DragableObject is checked to follow the pointer and return to its
 * start. It is also checked to pass a drag against its allowed direction on to a parent component
 * or to a ScrollRect. UIObject builds the RectTransform hierarchy each test needs.
 */
using System.Collections.Generic;
using FennoDor.Core.GameUI.CommonControl.DragComp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 12: Drag and drop (DragableContainer, DragableObject, DropableContainer).
    /// </summary>
    public class DragAndDropTests : EngineTest
    {
        [Fact]
        public void ContainerSpawnsACopyUnderTheCanvasAndHandsTheDropContainerToOnDropEvent()
        {
            var canvas = UIObject(null, "Canvas", Vector3.zero);
            canvas.AddComponent<Canvas>();
            // Item sits at local (0,50) under List at (100,0), so it starts at world (100,50); the
            // copy must still land exactly on the pointer when dragged.
            var item = UIObject(UIObject(canvas, "List", new Vector3(100, 0, 0)), "Item", new Vector3(0, 50, 0));
            item.AddComponent<Image>();
            var drag = item.AddComponent<DragableContainer>();
            var slot = UIObject(canvas, "Slot", new Vector3(400, 0, 0)).AddComponent<DropableContainer>();
            GameObject spawned = null;
            DropableContainer droppedOn = null;
            GameObject received = null;
            // OnDragEvent hands out the spawned copy; OnDropEvent gets the container under the
            // pointer and the copy, and here forwards the copy so that slot's OnDroped fires.
            drag.OnDragEvent = go => spawned = go;
            drag.OnDropEvent = (container, go) =>
            {
                droppedOn = container;
                container.Drop(go);
            };
            slot.OnDroped.AddListener(go => received = go);

            var pointer = new PointerEventData(EventSystem.current) { position = new Vector2(300, 200) };
            drag.OnBeginDrag(pointer);
            Assert.NotNull(spawned);
            Assert.NotSame(item, spawned);
            Assert.Same(canvas.transform, spawned.transform.parent);
            // The copy stops taking raycasts, so the drop target under the pointer is hit instead
            // of the copy, while the original item keeps its own setting.
            Assert.False(spawned.GetComponent<Image>().raycastTarget);
            Assert.True(item.GetComponent<Image>().raycastTarget);

            drag.OnDrag(pointer);
            // The position is in world space: the pointer's (300,200) with z 0.
            Assert.Equal(new Vector3(300, 200, 0), spawned.transform.position);
            // Setting pointerEnter to the slot puts the pointer over it for OnEndDrag, which reads
            // the drop container from there.
            pointer.pointerEnter = slot.gameObject;
            drag.OnEndDrag(pointer);
            Assert.Same(slot, droppedOn);
            Assert.Same(spawned, received);
        }

        [Fact]
        public void ContainerPrefersItsFactoryToItsPrefabAndStopsDraggingWhenNoTargetComes()
        {
            var canvas = UIObject(null, "Canvas", Vector3.zero);
            canvas.AddComponent<Canvas>();
            var drag = UIObject(canvas, "Item", Vector3.zero).AddComponent<DragableContainer>();
            // With no SpawnTargetFunc set, the container instantiates TargetPrefab, hence the
            // "(Clone)" name.
            drag.TargetPrefab = UIObject(null, "Ghost", Vector3.zero);
            GameObject spawned = null;
            var drops = new List<DropableContainer>();
            drag.OnDragEvent = go => spawned = go;
            drag.OnDropEvent = (container, go) => drops.Add(container);
            var pointer = new PointerEventData(EventSystem.current);

            drag.OnBeginDrag(pointer);
            Assert.Equal("Ghost(Clone)", spawned.name);
            drag.OnEndDrag(pointer);
            // Ending a drag with nothing under the pointer still calls OnDropEvent, passing a null
            // container.
            Assert.Equal(new DropableContainer[] { null }, drops);

            spawned = null;
            // A factory takes precedence over the prefab. When it returns null, the test expects
            // IsDragable to become false and neither event to fire for this drag, so drops keeps
            // its single entry.
            drag.SpawnTargetFunc = () => null;
            drag.OnBeginDrag(pointer);
            drag.OnDrag(pointer);
            drag.OnEndDrag(pointer);
            Assert.False(drag.IsDragable);
            Assert.Null(spawned);
            Assert.Single(drops);
        }

        [Fact]
        public void DragableObjectFollowsThePointerAndSnapsBack()
        {
            // Card sits at local (10,20) under a canvas at (5,5), so its world start is (15,25),
            // where OnEndDrag must put it back.
            var card = UIObject(UIObject(null, "Canvas", new Vector3(5, 5, 0)), "Card", new Vector3(10, 20, 0));
            var drag = card.AddComponent<DragableObject>();
            var pointer = new PointerEventData(EventSystem.current) { position = new Vector2(200, 300) };

            drag.OnBeginDrag(pointer);
            drag.OnDrag(pointer);
            Assert.Equal(new Vector3(200, 300, 0), card.transform.position);
            drag.OnEndDrag(pointer);
            Assert.Equal(new Vector3(15, 25, 0), card.transform.position);
        }

        [Fact]
        public void HorizontalDragToTheLeftIsPassedToTheParent()
        {
            // ScrollView records each drag call that reaches it from the card below it.
            var scroll = new GameObject("Scroll").AddComponent<ScrollView>();
            var card = UIObject(scroll.gameObject, "Card", new Vector3(10, 20, 0));
            var drag = card.AddComponent<DragableObject>();
            drag.Direction = DragableBase.DragDirection.Horizontal;
            // A delta of -30 on the allowed horizontal axis is a left drag; the whole drag is
            // expected to go to the parent, and the card stays where it was.
            var left = new PointerEventData(EventSystem.current) { delta = new Vector2(-30, 0), position = new Vector2(200, 300) };

            drag.OnBeginDrag(left);
            drag.OnDrag(left);
            drag.OnEndDrag(left);
            Assert.Equal(new[] { "OnBeginDrag", "OnDrag", "OnEndDrag" }, scroll.Received);
            Assert.Equal(new Vector3(10, 20, 0), card.transform.position);

            // A right drag of 8 stays with the card: the parent's count stays at 3, and the card
            // moves to the pointer.
            var right = new PointerEventData(EventSystem.current) { delta = new Vector2(8, 0), position = new Vector2(200, 300) };
            drag.OnBeginDrag(right);
            drag.OnDrag(right);
            Assert.Equal(3, scroll.Received.Count);
            Assert.Equal(new Vector3(200, 300, 0), card.transform.position);
        }

        [Fact]
        public void VerticalSwipeOverASidewaysRowMovesTheScrollRectContent()
        {
            var scroll = UIObject(null, "Scroll", Vector3.zero).AddComponent<ScrollRect>();
            scroll.horizontal = false;
            scroll.content = UIObject(scroll.gameObject, "Content", Vector3.zero).GetComponent<RectTransform>();
            var row = UIObject(scroll.content.gameObject, "Row", Vector3.zero).AddComponent<DragableObject>();
            row.Direction = DragableBase.DragDirection.Horizontal;
            // The row only drags horizontally, and this delta is mostly vertical, so the row hands
            // the swipe to the ScrollRect above it.
            var swipe = new PointerEventData(EventSystem.current) { delta = new Vector2(5, 120) };

            row.OnBeginDrag(swipe);
            row.OnDrag(swipe);
            row.OnEndDrag(swipe);
            // The expected (0,120) shows that only the y part of the delta moved the content,
            // because horizontal scrolling is off.
            Assert.Equal(new Vector3(0, 120, 0), scroll.content.position);
        }

        /// <summary>
        /// Gives the object a RectTransform before parenting it; SetParent with false keeps local
        /// values, and localPosition is then relative to the parent, or is the world position when
        /// the parent is null.
        /// </summary>
        private static GameObject UIObject(GameObject parent, string name, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A parent that takes the drags its children pass on.</summary>
        private sealed class ScrollView : MonoBehaviour
        {
            /// <summary>
            /// The names of the drag calls that reached this parent, in the order they arrived.
            /// </summary>
            public readonly List<string> Received = new List<string>();

            private void OnBeginDrag(PointerEventData data) => Received.Add("OnBeginDrag");

            private void OnDrag(PointerEventData data) => Received.Add("OnDrag");

            private void OnEndDrag(PointerEventData data) => Received.Add("OnEndDrag");
        }
    }
}
