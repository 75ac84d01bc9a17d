/*
 * Drives the UINoticeTip window from Lua and from C#, and answers it with simulated taps. The
 * constructor sets the design size, registers the component extensions and the package, then calls
 * InitWind so the window and its dialog exist before any test reads them. The tests check button
 * layout, the answer index, the waiting coroutine, the callbacks and when the window closes. Tap
 * converts an object's stage position to screen pixels for the input feed.
 */
using FairyGUI;
using Tests.XLua;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    // UINoticeTip's window from the VersionUpdate package, answered by taps on the stage.
    public class NoticeTipTests : LuaWorld
    {
        private readonly UINoticeTip _tip;
        private readonly GComponent _dialog;

        public NoticeTipTests()
        {
            GRoot.inst.SetContentScaleFactor(720, 1280);
            ComponentExts.RegisterExts();
            UIPackage.AddPackage(ComponentExts.VersionUpdate);
            _tip = UINoticeTip.Instance;
            _tip.InitWind();
            _dialog = _tip.Wind.contentPane.GetChild("UINoticeTipComponent").asCom;
        }

        [Fact]
        public void LuasOneButtonTipAnswersZeroRunsItsCallbackAndCloses()
        {
            Assert.False(_tip.Wind.visible);
            DoLua("CS.UINoticeTip.Instance:ShowOneButtonTip('Update', 'A new version', 'OK', function() Answered = 'ok' end)");
            Assert.True(_tip.Wind.visible && !_tip.isDone);
            Assert.Equal(("Update", "A new version"), (_dialog.GetChild("Text_Title").text, _dialog.GetChild("Text_Content").text));
            // A one-button tip shows its only button in the Btn_Two slot, hides Btn_One and
            // centres the button horizontally.
            var button = _dialog.GetChild("Btn_Two").asButton;
            Assert.False(_dialog.GetChild("Btn_One").visible);
            Assert.Equal("OK", button.title);
            Assert.Equal((_dialog.width - button.width) / 2, button.x);
            bool resumed = false;
            _tip.StartCoroutine(Ui.Wait(_tip.WaitForResponse(), () => resumed = true));
            // WaitForResponse keeps the wrapping coroutine pending across frames until a button is
            // tapped.
            Host.Frames(3);
            Assert.False(resumed);

            Tap(button);

            // The one-button tip answers 0 even though it uses the second slot. The tap resumes
            // the waiter, runs the Lua callback and hides the window.
            Assert.Equal((0, true, true, "ok"), (UINoticeTip.LastClickIndex, _tip.isDone, resumed, Lua<string>("Answered")));
            Assert.False(_tip.Wind.visible);

            // Then nil for the callback: it arrives as null, so the tap only answers and closes.
            DoLua("Answered = nil CS.UINoticeTip.Instance:ShowOneButtonTip('Update', 'Again', 'OK', nil)");
            Tap(button);
            Assert.Equal((0, false, null), (UINoticeTip.LastClickIndex, _tip.Wind.visible, Lua<string>("Answered")));
        }

        [Fact]
        public void TwoButtonTipsCloseOnlyThroughCloseOrAutoClose()
        {
            string answered = null;
            _tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", () => answered = "no", () => answered = "yes");
            Assert.True(_dialog.GetChild("Btn_One").visible);
            Assert.Equal("No", _dialog.GetChild("Btn_One").asButton.title);
            Tap(_dialog.GetChild("Btn_Two"));
            // The second button answers 1 and runs its callback, but without auto close the window
            // stays open.
            Assert.Equal((1, "yes", true), (UINoticeTip.LastClickIndex, answered, _tip.Wind.visible));

            // Each new tip rebinds the buttons and waits again; the close button answers 2.
            _tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", null, null, () => answered = "closed");
            Assert.Equal(-1, UINoticeTip.LastClickIndex);
            Tap(_dialog.GetChild("Btn_Close"));
            Assert.Equal((2, "closed", false), (UINoticeTip.LastClickIndex, answered, _tip.Wind.visible));

            // The final true is the auto-close flag. With it, the first button answers 0 and also
            // closes the window.
            _tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", () => answered = "auto", null, true);
            Tap(_dialog.GetChild("Btn_One"));
            Assert.Equal((0, "auto", false), (UINoticeTip.LastClickIndex, answered, _tip.Wind.visible));
        }

        [Fact]
        public void CloseHidesAndDisposeEndsTheSingleton()
        {
            _tip.ShowOneButtonTip("Update", "Later", "OK", null);
            _tip.Close();
            Assert.False(_tip.Wind.visible);

            _tip.Dispose();
            Host.Frame();
            // After a frame the destroyed tip compares equal to null through Unity's overloaded
            // equality, and Instance then gives a different object.
            Assert.True(_tip == null);
            Assert.NotSame(_tip, UINoticeTip.Instance);
        }

        // A tap at the object's centre, in screen pixels from the bottom left.
        private static void Tap(GObject obj)
        {
            // The walk starts from the object's own centre and adds each ancestor's offset, giving
            // stage coordinates.
            float x = obj.width / 2, y = obj.height / 2;
            for (GObject o = obj; o != null; o = o.parent)
            {
                x += o.x;
                y += o.y;
            }
            // Stage coordinates are design units measured from the top. They are scaled by the
            // content scale factor, and y is flipped against the screen height.
            InputFeed.Tap(new Vector2(x * GRoot.contentScaleFactor, Screen.height - y * GRoot.contentScaleFactor));
            // Two frames pass for the tap to be handled before the caller asserts.
            Host.Frames(2);
        }
    }
}
