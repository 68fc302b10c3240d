/*
 * Shows one armory item slot: SetModel stores an ArmoryItemModel and redraws the icon and quantity
 * label from it, and Active tints the frame and icon. Start hooks a click on the object's Button,
 * and the click is raised as OnClickItemEvent carrying this icon. A null model hides both the icon
 * and the label.
 */
using System;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArmoryItemModel
{
    public InventoryId inventoryId;
    public Modules.Inventory.ItemData itemData;
    public IEntity owner;
    public int quantity;
}

public class ArmoryItemIcon : MonoBehaviour
{
    public event Action<ArmoryItemIcon> OnClickItemEvent = (a) => {  };
    private Color activeColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Half-brightness grey used by Active(false); the full white of activeColor leaves the frame
    /// and icon untinted.
    /// </summary>
    private Color inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    [SerializeField] private Image frame;
    [SerializeField] private IconItem icon;
    [SerializeField] private TextMeshProUGUI qntTxt;

    private ArmoryItemModel model;

    public void Start()
    {
        var button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    public ArmoryItemModel Model
    {
        get { return model; }
    }

    public void SetModel(ArmoryItemModel model)
    {
        this.model = model;
        UpdateVisual();
    }

    private void UpdateVisual()
    {

        if (model != null)
        {
            icon.UpdateIcon(model.itemData.IconId);

            if(qntTxt != null)
            {
                // Only stackable items show a count, e.g. quantity 5 gives "x5"; for other items
                // the label is hidden and keeps its old text.
                if (model.itemData.IsStackable)
                {
                    qntTxt.text = "x" + model.quantity.ToString();
                }
                qntTxt.gameObject.SetActive(model.itemData.IsStackable);
            }
        }
        else
        {
            if (qntTxt != null)
            {
                qntTxt.gameObject.SetActive(false);
            }
            
        }
        icon.gameObject.SetActive(model != null);
    }

    public void Active(bool isActive)
    {
        Color color = isActive ? activeColor : inactiveColor;
        if (frame != null)
        {
            frame.color = color;
        }
        icon.SetIconColor(color);
    }

    public void OnClick()
    {
        OnClickItemEvent(this);
    }
}
