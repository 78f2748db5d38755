/*
 * Assembles the boot scene in code under an inactive Root and activates Root only at the end, so
 * every component exists and has its fields filled before Unity runs Awake on any of them. Build
 * adds the managers, the menu layout with its dfLanguageManager, the login screen and its
 * navigation, and the common layout's popup, dialog and tutorial dialog. It then calls the
 * builders for the other screens. Child, Menu and NewDialog are the shared helpers the builders
 * rely on, and Describe reads back the visible state as text.
 */
using _GUI._Daikon.Core;
using _GUI._Daikon.Layout;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Popup;
using Assets._Manager;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The boot scene as the engine would load it: the managers (the updater loads the language),
    /// the menu layout with its screens and language manager, and the common popups, with their
    /// serialized fields set before they wake.
    /// </summary>
    public partial class BootScene
    {
        public GameObject Root;
        public LanguageManager Language;
        public UIMenuLayout MenuLayout;
        public UILogin Login;
        public UIPopup Popup;
        public UIDialog Dialog;

        public static BootScene Build()
        {
            var scene = new BootScene();
            scene.Root = new GameObject("Scene");
            // Root stays inactive until Build ends, because components under an inactive object
            // get no Awake call until activation.
            scene.Root.SetActive(false);
            // Each manager gets its own child named after its type; the children are created in
            // the order of this array.
            foreach (var manager in new[] { typeof(InitDataManager), typeof(GameStateManager), typeof(ServiceManager), typeof(GUIManager), typeof(UIMenuManager), typeof(LanguageManager), typeof(UpdateManager) })
            {
                Child(scene.Root, manager.Name).AddComponent(manager);
            }

            // The true argument also searches inactive children, which is required here because
            // Root is still inactive.
            scene.Language = scene.Root.GetComponentInChildren<LanguageManager>(true);
            scene.Language.LoadLanguages = true;

            GameObject layout = Child(scene.Root, "MenuLayout");
            scene.MenuLayout = layout.AddComponent<UIMenuLayout>();
            layout.AddComponent<dfLanguageManager>();
            // GUIManager is given the layout directly, not left to find it.
            scene.Root.GetComponentInChildren<GUIManager>(true).MenuLayout = scene.MenuLayout;

            scene.Login = Menu<UILogin>(scene, UIMenuType.Login, GameStateType.Login);
            scene.Login.panelMobile = Child(scene.Login.gameObject, "PanelMobile").AddComponent<dfPanel>();
            scene.Login.textFieldUsernameMobile = Child(scene.Login.panelMobile.gameObject, "Username").AddComponent<dfTextbox>();
            scene.Login.buttonOK = Child(scene.Login.panelMobile.gameObject, "OK").AddComponent<dfButton>();
            scene.Login.buttonOK.Click += scene.Login.OnOK;
            scene.Login.panelMobile.Hide();
            // The login's own back navigation: Escape there opens the quit prompt.
            UIMenuNavigation loginNavigation = Element<UIMenuNavigation>(scene.Login, "Navigation");
            loginNavigation.Menu = scene.Login;
            loginNavigation.BackButton = Control<dfButton>(loginNavigation, "Back");
            loginNavigation.BackButton.Hide();

            GameObject common = Child(scene.Root, "CommonLayout");
            UICommonLayout commonLayout = common.AddComponent<UICommonLayout>();
            // Each dialog is stored both on the common layout and on the scene, because Describe
            // reads the scene's copies.
            commonLayout.popup = scene.Popup = NewDialog<UIPopup>(common, "Popup");
            commonLayout.dialog = scene.Dialog = NewDialog<UIDialog>(common, "Dialog");
            commonLayout.tutorialDialog = Child(common, "TutorialDialog").AddComponent<UITutorialDialog>();
            commonLayout.tutorialDialog.gameObject.AddComponent<dfPanel>().Hide();
            // Screens made through Menu join menuItems in call order, and that order decides how
            // Describe lists them; Login is registered first.
            BuildMainMenu(scene);
            scene.BuildSummary();
            BuildFriends(scene);
            BuildProfile(scene);

            scene.BuildRank();
            // Activating Root last wakes the whole hierarchy at once.
            scene.Root.SetActive(true);
            return scene;
        }

        /// <summary>
        /// Creates an empty GameObject under parent; while the parent is inactive, the child is
        /// inactive in the hierarchy too.
        /// </summary>
        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// Makes a child of the menu layout named after the menu type, so UIMenuType.Login gives
        /// "Login". The dfPanel is added and hidden before the menu component, and the type and
        /// menu pair is appended to menuItems.
        /// </summary>
        private static T Menu<T>(BootScene scene, UIMenuType type, GameStateType state) where T : UIMenu
        {
            GameObject go = Child(scene.MenuLayout.gameObject, type.ToString());
            go.AddComponent<dfPanel>().Hide();
            T menu = go.AddComponent<T>();
            menu.gameState = state;
            scene.MenuLayout.menuItems.Add(new UIMenuItem { Type = type, Menu = menu });
            return menu;
        }

        /// <summary>
        /// Builds a hidden dialog with a Text label and two buttons added in Yes then No order, so
        /// Buttons[0] is Yes.
        /// </summary>
        private static T NewDialog<T>(GameObject parent, string name) where T : UIDialog
        {
            GameObject go = Child(parent, name);
            go.AddComponent<dfPanel>().Hide();
            T dialog = go.AddComponent<T>();
            dialog.Text = Child(go, "Text").AddComponent<dfLabel>();
            dialog.Buttons.Add(Child(go, "Yes").AddComponent<dfButton>());
            dialog.Buttons.Add(Child(go, "No").AddComponent<dfButton>());
            return dialog;
        }

        /// <summary>The screen the player sees: the visible top menu and the open popup.</summary>
        public string Describe()
        {
            // Each visible menu appends "[Type screen] " with a trailing space, followed by the
            // popup and the dialog texts, and Trim drops the last space. With only Login visible
            // and a popup reading "Hi" the result is "[Login screen] [popup: Hi]"; with nothing
            // visible it is an empty string.
            string screen = "";
            foreach (UIMenuItem item in MenuLayout.menuItems)
            {
                if (item.Menu.IsVisible)
                {
                    screen += "[" + item.Type + " screen] ";
                }
            }
            if (Popup.IsVisible)
            {
                screen += "[popup: " + Popup.Text.Text + "] ";
            }
            if (Dialog.IsVisible)
            {
                screen += "[dialog: " + Dialog.Text.Text + "] ";
            }
            return screen.Trim();
        }
    }
}
