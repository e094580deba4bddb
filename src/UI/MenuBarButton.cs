using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EyeSim.UI
{
    /// <summary>
    /// A menu of the top menu bar: a click opens or closes its drop-down of items, choosing an item
    /// closes it, and only one menu is open at a time. The bar colours come from the MenuBarManager.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MenuBarButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private static MenuBarButton openMenu;

        [SerializeField] private GameObject dropdown;

        private Image background;
        private bool hovered;

        private bool IsOpen => openMenu == this;

        private void Awake()
        {
            background = GetComponent<Image>();
            GetComponent<Button>().onClick.AddListener(Toggle);

            foreach (Button item in dropdown.GetComponentsInChildren<Button>(true))
                item.onClick.AddListener(Close);
            dropdown.SetActive(false);
            Refresh();
        }

        private void Toggle()
        {
            if (IsOpen)
            {
                Close();
                return;
            }

            if (openMenu != null) openMenu.Close();
            openMenu = this;
            dropdown.SetActive(true);
            Refresh();
        }

        private void Close()
        {
            if (IsOpen) openMenu = null;
            dropdown.SetActive(false);
            Refresh();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovered = true;
            Refresh();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovered = false;
            Refresh();
        }

        private void Refresh()
        {
            MenuBarManager colours = MenuBarManager.Instance;
            if (background == null || colours == null) return;
            background.color = IsOpen ? colours.selectedColor
                : hovered ? colours.hoverColor
                : colours.menuBarColor;
        }
    }
}
