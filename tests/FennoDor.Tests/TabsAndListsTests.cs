/*
 * Builds UI controls on bare GameObjects and checks their behavior. TabView shows the view
 * matching the selected TabControl toggle. A TabListControl subclass spawns toggle rows from a
 * template and reports selections. LoopListControl inside a ScrollRect fills only the rows in view
 * and recycles them while scrolling. The helpers build a scroll view and a loop list; each
 * OnGetData call records its row's PositionIndex in filled, which the tests compare after each
 * scroll.
 */
using System.Collections.Generic;
using System.Linq;
using FennoDor.Core.GameUI.CommonControl;
using FennoDor.Core.GameUI.TemplateControl;
using FennoDor.Core.GameUI.TemplateControl.LoopList;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 13: Tabs and lists (TabControl, TabView, TabListControl, LoopListControl).
    /// </summary>
    public class TabsAndListsTests : EngineTest
    {
        [Fact]
        public void TabViewShowsTheViewOfTheSelectedTabAndHidesTheLastOne()
        {
            var bar = new GameObject("Tabs");
            // The toggles are created as children before TabControl is added, because adding a
            // component to an active object runs its Awake at once.
            var toggles = Enumerable.Range(0, 3).Select(i => Child(bar, "Tab" + i).AddComponent<Toggle>()).ToArray();
            var tabs = bar.AddComponent<TabControl>();
            var views = Enumerable.Range(0, 3).Select(i => new GameObject("View" + i)).ToList();
            var host = new GameObject("TabView");
            // The host stays inactive until Tabs and TabViewList are assigned. Once activated,
            // every view starts hidden.
            host.SetActive(false);
            var tabView = host.AddComponent<TabView>();
            tabView.Tabs = tabs;
            tabView.TabViewList = views;
            host.SetActive(true);
            Assert.All(views, v => Assert.False(v.activeSelf));

            tabView.SetSelect(1);
            Assert.Equal(new[] { false, true, false }, views.Select(v => v.activeSelf));
            // Switching a toggle on shows its view, turns the other toggles off and moves
            // CurrentIndex.
            toggles[2].isOn = true;
            Assert.Equal(new[] { false, false, true }, views.Select(v => v.activeSelf));
            Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
            Assert.Equal(2, tabView.CurrentIndex);

            // Turning off the selected toggle is refused: it stays on and its view stays shown.
            toggles[2].isOn = false;
            Assert.True(toggles[2].isOn);
            Assert.True(views[2].activeSelf);
        }

        [Fact]
        public void TabListControlReportsTheSelectedRow()
        {
            var content = new GameObject("Content");
            // The template is itself the first row under the content, so Show(3) adds two clones
            // next to it.
            var template = Child(content, "Row").AddComponent<Toggle>();
            var list = new GameObject("List").AddComponent<RowList>();
            list.InitControl(content.transform, template);
            var selected = new List<(int, Toggle)>();
            list.OnSelectChanged = (index, row) => selected.Add((index, row));

            list.Show(3);
            Assert.Equal(3, content.transform.childCount);
            var rows = Enumerable.Range(0, 3).Select(i => content.transform.GetChild(i).GetComponent<Toggle>()).ToArray();
            Assert.Same(template, rows[0]);
            list.SetSelect(2);
            rows[1].isOn = true;
            // SetSelect and a user toggle both report their index and row, in the order they
            // happened.
            Assert.Equal(new[] { (2, rows[2]), (1, rows[1]) }, selected);

            list.Show(1);
            // Shrinking the list hides the extra rows instead of removing them.
            Assert.Equal(new[] { true, false, false }, rows.Select(r => r.gameObject.activeSelf));
            var log = CaptureConsole(() => new GameObject("Bare").AddComponent<RowList>().InitControl(null, template));
            Assert.Contains("Not Init List Content,and ItemTemplate", log);
        }

        [Fact]
        public void LoopListFillsOnlyTheRowsInViewAndRecyclesThemAsTheListScrolls()
        {
            var (scrollRect, content, template) = ScrollView(new Vector2(100, 300), new Vector2(100, 100));
            var (list, filled) = LoopList(scrollRect, content, template);

            // Rows are 100 tall in a 300 viewport, so three are in view plus one spare, filling
            // rows 0-3. Twenty rows make the content 2000 tall. Row 3 sits at x 50, the row's
            // center, and y -(3*100+50) = -350.
            list.UpdateData(20);
            Assert.Equal(new[] { 0, 1, 2, 3 }, filled);
            Assert.Equal(4, content.childCount);
            Assert.Equal(new Vector2(100, 2000), content.sizeDelta);
            Assert.Equal(new Vector2(50, -350), list.GetItemAt(3).RectTrans.anchoredPosition);

            filled.Clear();
            // A scroll of 250 puts rows 2-5 in view. Rows 0 and 1 are recycled as 4 and 5, so only
            // those two are filled, and row 5 lands at -550.
            content.localPosition += new Vector3(0, 250, 0);
            EngineHost.RunFrame();
            Assert.Equal(new[] { 4, 5 }, filled);
            Assert.Equal(new[] { 2, 3, 4, 5 }, list.Items.Select(i => i.PositionIndex));
            Assert.Null(list.GetItemAt(0));
            Assert.Equal(new Vector2(50, -550), list.GetItemAt(5).RectTrans.anchoredPosition);

            filled.Clear();
            // Another 800 moves the top to 1050, showing rows 10-13, so all four items are
            // refilled.
            content.localPosition += new Vector3(0, 800, 0);
            EngineHost.RunFrame();
            Assert.Equal(new[] { 10, 11, 12, 13 }, filled);

            filled.Clear();
            // Back at the top, the rows are filled in the order 3, 2, 1, 0, and the items end up
            // in order 0-3 again.
            scrollRect.normalizedPosition = new Vector2(0, 1);
            EngineHost.RunFrame();
            Assert.Equal(new[] { 3, 2, 1, 0 }, filled);
            Assert.Equal(new[] { 0, 1, 2, 3 }, list.Items.Select(i => i.PositionIndex));
        }

        [Fact]
        public void ScrollToIndexBringsTheRowBelowTheTopPaddingFromAnyScrollPosition()
        {
            var (scrollRect, content, template) = ScrollView(new Vector2(100, 300), new Vector2(100, 90));
            var (list, _) = LoopList(scrollRect, content, template);
            // Top padding 5 with rows of 90, so row n starts at 5 + 90n.
            list.Padding = new RectOffset(0, 0, 5, 0);
            list.UpdateData(20);
            var top = content.localPosition;

            // Row 10 sits at 5 + 900 = 905. Row 3 sits at 5 + 270 = 275, reached from the lower
            // position, and after a frame row 3 is the first item.
            list.ScrollToIndex(10);
            Assert.Equal(top + new Vector3(0, 905, 0), content.localPosition);
            list.ScrollToIndex(3);
            EngineHost.RunFrame();
            Assert.Equal(top + new Vector3(0, 275, 0), content.localPosition);
            Assert.Equal(3, list.Items.First().PositionIndex);
        }

        [Fact]
        public void HorizontalLoopListLaysOutLinesAcrossAndLeavesRowsPastTheDataAlone()
        {
            var (scrollRect, content, template) = ScrollView(new Vector2(300, 200), new Vector2(100, 100));
            scrollRect.vertical = false;
            scrollRect.horizontal = true;
            var (list, filled) = LoopList(scrollRect, content, template, 2);

            list.UpdateData(9);
            Assert.Equal(Enumerable.Range(0, 8), filled);
            Assert.Equal(new Vector2(500, 200), content.sizeDelta);
            Assert.Equal(new Vector2(150, -150), list.GetItemAt(3).RectTrans.anchoredPosition);

            filled.Clear();
            // Moving 100 left shows columns 1-4. Rows 0 and 1 are recycled as 8 and 9, but index 9
            // lies past the nine items, so only 8 is filled; it sits at (450, -50).
            content.localPosition -= new Vector3(100, 0, 0);
            EngineHost.RunFrame();
            Assert.Equal(new[] { 8 }, filled);
            Assert.Equal(Enumerable.Range(2, 8), list.Items.Select(i => i.PositionIndex));
            Assert.Equal(new Vector2(450, -50), list.GetItemAt(8).RectTrans.anchoredPosition);
        }

        [Fact]
        public void LoopListWithoutContentLogsAndUpdateDataDoesNothing()
        {
            // With no Content set, the control logs on activation, and UpdateData logs that the
            // list is not initialized and does nothing.
            var log = CaptureConsole(() => new GameObject("Bare").AddComponent<LoopListControl>().UpdateData(3));
            Assert.Contains("[LoopList] Content == null", log);
            Assert.Contains("not init,please call initcontrol", log);
        }

        /// <summary>
        /// Scroll view with a masked viewport and a Content child, each given viewSize. The row
        /// template is left inactive and outside the content.
        /// </summary>
        private static (ScrollRect, RectTransform, LoopListControlItem) ScrollView(Vector2 viewSize, Vector2 rowSize)
        {
            var scroll = new GameObject("Scroll");
            var scrollRect = scroll.AddComponent<ScrollRect>();
            scrollRect.horizontal = false;
            ((RectTransform)scroll.transform).sizeDelta = viewSize;
            var viewport = Child(scroll, "Viewport");
            viewport.AddComponent<Mask>();
            var viewportRect = (RectTransform)viewport.transform;
            viewportRect.sizeDelta = viewSize;
            scrollRect.viewport = viewportRect;
            scrollRect.content = Child(viewport, "Content").AddComponent<RectTransform>();
            var row = new GameObject("Row");
            row.AddComponent<RectTransform>().sizeDelta = rowSize;
            row.SetActive(false);
            return (scrollRect, scrollRect.content, row.AddComponent<LoopListControlItem>());
        }

        private static (LoopListControl, List<int>) LoopList(ScrollRect scrollRect, RectTransform content, LoopListControlItem template, int perLine = 1)
        {
            var filled = new List<int>();
            var go = scrollRect.gameObject;
            // The object is inactive while the list is added, so Content, the template,
            // CountPerLine and OnGetData are all set before its activation runs.
            go.SetActive(false);
            var list = go.AddComponent<LoopListControl>();
            list.Content = content;
            list.ItemTemplate = template;
            list.CountPerLine = perLine;
            list.OnGetData = item =>
            {
                // Rows are cloned from the inactive template, so the callback activates each row
                // it fills.
                item.gameObject.SetActive(true);
                filled.Add(item.PositionIndex);
            };
            go.SetActive(true);
            return (list, filled);
        }

        /// <summary>A list of toggle rows.</summary>
        private sealed class RowList : TabListControl<Toggle>
        {
            /// <summary>
            /// Exposes the protected Refresh so a test can set the row count.
            /// </summary>
            public void Show(int size) => Refresh(size);
        }
    }
}
