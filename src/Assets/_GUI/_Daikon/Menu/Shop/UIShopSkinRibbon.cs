using Assets._GUI._Daikon.Menu.Shop;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop {
    /// <summary>
    /// Tab in the shop ribbon for one skin or equipment item; keeps its own selected state through
    /// the ActiveRibbon sprite.
    /// </summary>
    public class UIShopSkinRibbon : MonoBehaviour {
        public UIShopSkinsRibbonItem RibbonItem { get; private set; }

        public dfSprite Ribbon;
        public dfSprite ActiveRibbon;
        public dfLabel Number;

        private ShopRibbonClicked delegateClicked;

        public dfControl Control {
            get { return GetComponent<dfControl>(); }
        }

        /// <summary>
        /// Initializes the specified ribbon tier texture.
        /// </summary>
        /// <param name="ribbonTierTexture">The ribbon tier texture.</param>
        /// <param name="shopsSkinsRibbonItem">The hero.</param>
        /// <param name="delegateRibbonClicked">The delegate ribbon clicked.</param>
        /// <param name="number">The number to display in the badge</param>
        public void Init(string ribbonTierTexture, UIShopSkinsRibbonItem shopsSkinsRibbonItem, ShopRibbonClicked delegateRibbonClicked, int number) {
            // An empty texture name keeps the sprite already set on Ribbon.
            if (ribbonTierTexture != string.Empty) {
                Ribbon.SpriteName = ribbonTierTexture;
            }

            delegateClicked = delegateRibbonClicked;

            // Every ribbon starts unselected; the owner calls Select on the chosen one.
            ActiveRibbon.IsVisible = false;

            RibbonItem = shopsSkinsRibbonItem;

            // Number is optional, so ribbons without a badge label skip it.
            if (Number != null) {
                Number.Text = number.ToString();
            }
        }

        /// <summary>
        /// Clicks the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="mouseEvent">The mouse event.</param>
        public void Click(dfControl control, dfMouseEventArgs mouseEvent) {
            // Clicking the ribbon that is already selected does nothing, so the callback only
            // fires on a change of selection.
            if (!ActiveRibbon.IsVisible) {
                delegateClicked.Invoke(RibbonItem);
            }
        }

        /// <summary>
        /// Selects this instance.
        /// </summary>
        public void Select() {
            ActiveRibbon.IsVisible = true;
        }

        /// <summary>
        /// Deselects this instance.
        /// </summary>
        public void Deselect() {
            ActiveRibbon.IsVisible = false;
        }

        /// <summary>
        /// Lets code trigger the same path as a mouse click; the click handler never reads its
        /// arguments, so null is passed for both.
        /// </summary>
        public void Click() {
            Click(null, null);
        }
    }
}
