/*
 * Exercises the messages the user sees around imports and the screen: the notification bar that a
 * good sim load fills, the error window that a failing load opens with its log, the click and
 * hover tooltips, and the minimum window size. Each test calls Scene.Start, which starts the
 * program only on the first call of a run, so all tests share one scene. That is why each test
 * hides what it opened or restores the resolution before it ends.
 */
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// Fails with a null reference if the transform has no TMP_Text component.
        /// </summary>
        static string Text(Transform t) => t.GetComponent<TMP_Text>().text;

        [Fact]
        public void LoadsReportSuccessInTheBarAndFailureInTheErrorWindowWithItsLog()
        {
            Scene.Start();
            Transform bar = Notifier.Instance.transform.Find("Notification");
            // The bar names the sim by its file name without the extension, so test.sim shows as
            // "test".
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal("Sim successfully loaded: test", Text(bar.Find("Text")));
            // Dismiss must hide the bar so that the failing import below is seen only in the error
            // window.
            Ui.Click("NotificationBar/Notification/Dismiss");
            Assert.False(bar.gameObject.activeSelf);

            // The message names the failing sim, while the Log pane carries a further name,
            // nothere.robi, so the window shows both the summary and the loader's detail.
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/missing.sim"));
            Transform window = Ui.Find("Windows/ErrorWindow");
            Assert.True(window.gameObject.activeSelf);
            Assert.Contains("missing", Text(window.Find("Message")));
            Assert.Contains("nothere.robi", Text(window.Find("Log")));
            Ui.Click("Windows/ErrorWindow/Close");
            Assert.False(window.gameObject.activeSelf);
        }

        [Fact]
        public void TooltipsShowTheirMessage()
        {
            Scene.Start();
            // A click on the Home label's hint shows it where the click was.
            Tooltip hint = Ui.Find("Windows/SettingsWindow/FoldersContent/Home/Label").GetComponent<Tooltip>();
            // The position is in screen pixels, and the assert below expects the window's
            // anchoredPosition to equal it exactly, with no offset.
            hint.OnPointerClick(new PointerEventData(EventSystem.current) { position = new Vector2(300, 200) });
            Transform window = Ui.Find("TooltipWindow");
            Assert.True(window.gameObject.activeSelf);
            Assert.Equal(hint.Message, Text(window.Find("Text")));
            Assert.Equal(new Vector2(300, 200), ((RectTransform)window).anchoredPosition);
            // Hidden by hand so that later tests start without the tooltip window open.
            window.gameObject.SetActive(false);

            // Hovering a toolbar button shows its name under it, and leaving hides it.
            HoverTooltip hover = Ui.Find("Toolbar/Pause").GetComponent<HoverTooltip>();
            hover.OnPointerEnter(new PointerEventData(EventSystem.current));
            Transform label = hover.transform.Find("Tooltip");
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal("Pause", Text(label.Find("Text")));
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so tip[1] is the tooltip's top and button[0] is the button's bottom edge.
            Vector3[] button = new Vector3[4], tip = new Vector3[4];
            ((RectTransform)hover.transform).GetWorldCorners(button);
            ((RectTransform)label).GetWorldCorners(tip);
            Assert.True(tip[1].y < button[0].y, "the tooltip is below the button");
            hover.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.False(label.gameObject.activeSelf);
        }

        [Fact]
        public void ASmallWindowIsGrownToTheMinimumSize()
        {
            Scene.Start();
            // A width of 800 is below the minimum, while the height of 900 is kept, as the second
            // assert shows.
            Screen.SetResolution(800, 900, FullScreenMode.Windowed);
            try
            {
                // Twenty frames give the size check time to run and the new resolution time to
                // apply.
                Player.Step(20, Scene.Frame);
                Assert.Equal(MinimumScreenSize.MinWidth, Screen.width);
                Assert.Equal(900, Screen.height);
            }
            finally
            {
                // Restored in finally so that later tests get a full-size screen even when an
                // assert fails.
                Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
            }
        }
    }
}
