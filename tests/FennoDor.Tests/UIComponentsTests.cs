/*
 * Exercises UIPopupBase, UITipsBase, UIControlBase and UIControlBaseTemplate through small
 * subclasses that count Refresh, OnEnable and OnDisable calls. Views are plain GameObjects whose
 * children, such as CloseButton and Frame/ClickToClose, are picked up when Init runs.
 */
using System;
using System.Collections.Generic;
using FennoDor.Core.GameUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 10: UI components (UIComponent kinds on GameEntity, UIPopupBase and UITipsBase close
    /// paths, UIControlBaseTemplate, InteractivePanel).
    /// </summary>
    public class UIComponentsTests : EngineTest
    {
        [Fact]
        public void PopupClosesFromItsCloseButtonAndFromTheBackgroundOnlyWhenAllowed()
        {
            var view = new GameObject("Popup");
            var close = Child(view, "CloseButton").AddComponent<Button>();
            // No Button is added to ClickToClose here; the later GetComponent<Button> calls rely
            // on Init having given it one.
            var background = Child(Child(view, "Frame"), "ClickToClose");
            var popup = new Popup();
            Assert.True(popup.Init(view));
            var hidden = 0;

            popup.Show((Action)(() => hidden++));
            Assert.True(popup.IsShowing);
            Assert.Equal(1, popup.Refreshes);
            // CanClickToClose is not yet set, so this background click leaves the popup showing.
            background.GetComponent<Button>().onClick.Invoke();
            Assert.True(popup.IsShowing);
            close.onClick.Invoke();
            Assert.False(popup.IsShowing);
            Assert.Equal(1, hidden);
            // A second close click on an already hidden popup must not run OnHideComplete again.
            close.onClick.Invoke();
            Assert.Equal(1, hidden);

            // Shown without data, so the Show override sets OnHideComplete to null.
            popup.Show();
            popup.CanClickToClose = true;
            background.GetComponent<Button>().onClick.Invoke();
            Assert.False(popup.IsShowing);
        }

        [Fact]
        public void TipsWithoutClickToCloseLogsTheErrorAndOneWithItClosesOnClick()
        {
            // Init on a view with no Frame/ClickToClose child only logs an error, which is
            // captured from the console.
            var log = CaptureConsole(() => new Tips().Init(new GameObject("Bare")));
            Assert.Contains("Popup not have 'ClickToClose'", log);

            var view = new GameObject("Tips");
            // Unlike the popup, tips close on a background click with no flag to set.
            var background = Child(Child(view, "Frame"), "ClickToClose").AddComponent<Button>();
            var tips = new Tips();
            tips.Init(view);
            tips.Show();
            background.onClick.Invoke();
            Assert.False(tips.IsShowing);

            var hidden = 0;
            tips.Show();
            // Across HideWithCallback and the Hide after it, the callback is expected to run
            // exactly once.
            tips.HideWithCallback(() => hidden++);
            tips.Hide();
            Assert.False(tips.IsShowing);
            Assert.Equal(1, hidden);
        }

        [Fact]
        public void ShowRefreshesEveryTimeButOnlyTheTemplateEnablesAgain()
        {
            var panel = new Panel();
            panel.Init(new GameObject("Panel"));
            panel.Show();
            panel.Show();
            // UIControlBase runs OnEnable only on the first of two Shows but Refresh on both.
            Assert.Equal(1, panel.Enables);
            Assert.Equal(2, panel.Refreshes);

            var view = new GameObject("Label");
            view.SetActive(false);
            var label = new Label();
            label.Init(view);
            label.Show("a");
            label.Show("b");
            Assert.True(view.activeSelf);
            Assert.Equal(new[] { "a", "b" }, label.Shown);
            // The template, by contrast, runs OnEnable on each Show and activates the inactive
            // view.
            Assert.Equal(2, label.Enables);

            label.Dispose(true);
            Assert.Equal(1, label.Disables);
            Assert.Null(label.GameObject);
            // Unity's overloaded == reports a destroyed object as null, so this checks that
            // Dispose(true) destroyed the view.
            Assert.True(view == null);
        }

        /// <summary>A popup shown with the action to run once it is hidden.</summary>
        private sealed class Popup : UIPopupBase
        {
            public int Refreshes;

            public override void Show(object data = null)
            {
                // Any data that is not an Action, including none, clears the hide action.
                OnHideComplete = data as Action;
                base.Show(data);
            }

            public override void Refresh()
            {
                Refreshes++;
            }
        }

        private sealed class Tips : UITipsBase
        {
            public override void Refresh()
            {
            }
        }

        private sealed class Panel : UIControlBase
        {
            public int Enables;
            public int Refreshes;

            protected override void OnInit()
            {
            }

            public override void Refresh()
            {
                Refreshes++;
            }

            protected override void OnEnable()
            {
                Enables++;
            }
        }

        private sealed class Label : UIControlBaseTemplate<string>
        {
            public readonly List<string> Shown = new List<string>();
            public int Enables;
            public int Disables;

            public override void Refresh()
            {
                // DataT holds the value passed to Show, so Shown records each shown string in
                // order.
                Shown.Add(DataT);
            }

            protected override void OnEnable()
            {
                Enables++;
            }

            protected override void OnDisable()
            {
                Disables++;
            }
        }
    }
}
