/*
 * Checks UITip on a hand-built UGUI hierarchy. The constructor creates the objects and components
 * that UITip looks up under ContentRoot/CenterRoot, and each test assigns that root as
 * UIGameObject before showing a tip. Clicks are made by invoking the onClick events directly. The
 * tests check the texts, button layout, the answer index, callback order, follow-up tips and when
 * the object hides.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.UI
{
    // UITip on its UGUI object, built as the prefab lays it out.
    public class UITipTests : World
    {
        private const string Center = "ContentRoot/CenterRoot/";
        private readonly GameObject _ui;

        // Built after the base constructor has reset the world.
        public UITipTests()
        {
            _ui = new GameObject("UITip");
            // Every object is made with Child, which keeps local coordinates, so the button
            // positions UITip sets can be compared as localPosition.
            var center = Child(Child(_ui, "ContentRoot"), "CenterRoot");
            Child(Child(center, "notice_cmp"), "notice_title_text").AddComponent<TextMeshProUGUI>();
            foreach (string name in new[] { "create_cmp", "award_cmp", "obtain_cmp", "create_btn" })
            {
                Child(center, name);
            }
            Child(center, "title_text").AddComponent<TextMeshProUGUI>();
            foreach (string b in new[] { "one", "two" })
            {
                var button = Child(center, b + "_btn");
                button.AddComponent<Button>();
                Child(button, b + "_text").AddComponent<TextMeshProUGUI>();
            }
        }

        [Fact]
        public void TwoButtonTipRunsTheCallbackThenAnswersAndHides()
        {
            var tip = UITip.Instance;
            tip.UIGameObject = _ui;
            // Assigning UIGameObject leaves the object inactive until a tip is shown.
            Assert.False(_ui.activeSelf);
            int seenInCallback = 99;
            tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", () => seenInCallback = UITip.LastClickIndex, null);
            Assert.True(_ui.activeSelf && tip.IsShowing);
            Assert.Equal(("Quit", "Sure?"), (Text("title_text"), Text("notice_cmp/notice_title_text")));
            Assert.Equal(("No", "Yes"), (Text("one_btn/one_text"), Text("two_btn/two_text")));
            // In the two-button layout the second button sits at local (150,-280).
            Assert.Equal(new Vector3(150, -280, 0), _ui.transform.Find(Center + "two_btn").localPosition);
            bool resumed = false;
            tip.StartCoroutine(Ui.Wait(tip.WaitForResponse(), () => resumed = true));
            Host.Frame();
            Assert.False(resumed);

            // The click runs the callback first, and the callback still sees -1. Only then is 0
            // recorded and the object hidden.
            Button("one_btn").onClick.Invoke();
            Host.Frame();

            Assert.Equal(-1, seenInCallback);
            Assert.Equal(0, UITip.LastClickIndex);
            // The waiting coroutine has resumed by the frame after the click.
            Assert.True(resumed && tip.isDone);
            Assert.False(_ui.activeSelf || tip.IsShowing);
        }

        [Fact]
        public void ACallbackThatShowsAFollowUpTipKeepsItOpenAndWaiting()
        {
            var tip = UITip.Instance;
            tip.UIGameObject = _ui;
            int okCalls = 0;
            // The second button's callback opens a one-button follow-up. The click that triggered
            // it must not hide that follow-up, and the index is reset to -1.
            tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", null,
                () => tip.ShowOneButtonTip("Quit", "Really?", "OK", () => okCalls++));

            Button("two_btn").onClick.Invoke();
            Assert.True(_ui.activeSelf && tip.IsShowing);
            Assert.Equal(("Really?", -1), (Text("notice_cmp/notice_title_text"), UITip.LastClickIndex));

            // The follow-up uses two_btn for its single button. Clicking it runs the OK callback,
            // answers 0 and hides the object.
            Button("two_btn").onClick.Invoke();
            Assert.Equal((1, 0), (okCalls, UITip.LastClickIndex));
            Assert.False(_ui.activeSelf || tip.IsShowing);
        }

        [Fact]
        public void OneButtonTipUsesTheCentredSecondButtonOnceAndForgetsOldListeners()
        {
            var tip = UITip.Instance;
            tip.UIGameObject = _ui;
            int oldCalls = 0, okCalls = 0;
            tip.ShowTwoButtonTip("Quit", "Sure?", "No", "Yes", () => oldCalls++, () => oldCalls++);
            tip.ShowOneButtonTip("Update", "New version", "OK", () => okCalls++);
            // A one-button tip shown over a two-button one hides one_btn and centres two_btn at
            // local (0,-280).
            Assert.False(_ui.transform.Find(Center + "one_btn").gameObject.activeSelf);
            Assert.Equal(Vector3.down * 280, _ui.transform.Find(Center + "two_btn").localPosition);

            Button("two_btn").onClick.Invoke();
            // The second click comes after the tip has hidden and runs nothing more. Neither old
            // listener fires either, so okCalls is 1 and oldCalls is 0.
            Button("two_btn").onClick.Invoke();
            Assert.Equal((0, 1, 0), (oldCalls, okCalls, UITip.LastClickIndex));
        }

        [Fact]
        public void WithoutItsObjectATipLogsAnErrorAndDisposeDestroysTheObject()
        {
            var tip = UITip.Instance;
            // With no UIGameObject, showing a tip logs an error and leaves the tip not done.
            string log = CaptureLog(() => tip.ShowOneButtonTip("T", "C", "OK", null));
            Assert.Contains("You should set UIGameObject first!", log);
            Assert.False(tip.isDone);

            tip.UIGameObject = _ui;
            tip.Dispose();
            Host.Frame();
            // Dispose destroys both the assigned object and the tip, and both compare equal to
            // null after a frame.
            Assert.True(_ui == null && tip == null);
        }

        private string Text(string path) => _ui.transform.Find(Center + path).GetComponent<TextMeshProUGUI>().text;

        private Button Button(string path) => _ui.transform.Find(Center + path).GetComponent<Button>();

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // The false argument keeps the child's local transform rather than its world
            // transform.
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
