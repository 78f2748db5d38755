namespace Assets._OutGame._GUI._Daikon.Popup
{
	public enum DialogSize
	{
		Medium
	}

	public enum DialogType
	{
		OneOkButton
	}

	/// <summary>
	/// The tutorial popup under the name the equipment page gives it (see
	/// Menu.Profile.UICharacterMenuPage here), with the message it shows: the scene's tutorial popup
	/// is of this type. Size, delay and scaling are the renderer's.
	/// </summary>
	public class UITutorialPopup : global::_GUI._Daikon.Popup.UITutorialPopup
	{
		public new static UITutorialPopup instance;

		public dfLabel Text;

		public dfButton OkButton;

		private UIDialog.OnButtonClick _onClose;

		protected override void Awake()
		{
			base.Awake();
			instance = this;
			OkButton.Click += (control, args) =>
			{
				Hide();
				if (_onClose != null)
				{
					_onClose();
				}
			};
		}

		public void ShowPopupProportional(string text, DialogSize size, UIDialog.OnButtonClick onClose, DialogType type, float delay, bool proportional)
		{
			_onClose = onClose;
			Text.Text = text;
			Show();
		}
	}
}
