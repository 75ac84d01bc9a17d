using FairyGUI.Utils;

namespace FairyGUI
{
    /// <summary>
    /// The notice dialog inside VersionUpdate's UINoticeTipWind: a title, a content text, one or two answer
    /// buttons and a close button. Like UITip, each Show binds fresh callbacks and resets
    /// UINoticeTip.LastClickIndex to -1; a click unbinds every button, records its index (0 or 1, CloseIndex
    /// for the close button) and then runs its callback, so a callback that shows a new tip keeps the new
    /// bindings and the -1.
    /// </summary>
    public class UINoticeTipComponent : GComponent
    {
        public const int CloseIndex = 2;

        private GTextField _titleText;
        private GTextField _contentText;
        private GButton _btnOne;
        private GButton _btnTwo;
        private GButton _btnClose;
        private float _btnTwoX;

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            _titleText = GetChild("Text_Title").asTextField;
            _contentText = GetChild("Text_Content").asTextField;
            _btnOne = GetChild("Btn_One").asButton;
            _btnTwo = GetChild("Btn_Two").asButton;
            _btnClose = GetChild("Btn_Close").asButton;
            _btnTwoX = _btnTwo.x;
        }

        /// <summary>
        /// As in UITip, the single button is the second one moved to the centre; it answers 0.
        /// </summary>
        public void ShowOneButtonTip(string title, string content, string btnText, EventCallback0 onOk, EventCallback0 onClose)
        {
            ResetView(title, content, onClose);
            _btnTwo.visible = true;
            _btnTwo.x = (width - _btnTwo.width) / 2;
            _btnTwo.title = btnText;
            Bind(_btnTwo, 0, onOk);
        }

        public void ShowTwoButtonTip(string title, string content, string btn1, string btn2, EventCallback0 cb1, EventCallback0 cb2, EventCallback0 onClose = null)
        {
            ResetView(title, content, onClose);
            _btnOne.visible = true;
            _btnTwo.visible = true;
            _btnTwo.x = _btnTwoX;
            _btnOne.title = btn1;
            _btnTwo.title = btn2;
            Bind(_btnOne, 0, cb1);
            Bind(_btnTwo, 1, cb2);
        }

        // The close button shows only when there is a close callback.
        private void ResetView(string title, string content, EventCallback0 onClose)
        {
            UINoticeTip.LastClickIndex = -1;
            Unbind();
            _titleText.text = title;
            _contentText.text = content;
            _btnOne.visible = false;
            _btnTwo.visible = false;
            _btnClose.visible = onClose != null;
            Bind(_btnClose, CloseIndex, onClose);
        }

        private void Unbind()
        {
            _btnOne.onClick.Clear();
            _btnTwo.onClick.Clear();
            _btnClose.onClick.Clear();
        }

        private void Bind(GButton button, int index, EventCallback0 callback)
        {
            button.onClick.Set(() =>
            {
                Unbind();
                UINoticeTip.LastClickIndex = index;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
