/*
 * Shows one purchasable product card with its cover sprite, one of two price layouts, a type badge
 * and three buttons that all report the same SKU to a delegate. A caller sets up a card with
 * setMainProductSKU, setPriceType and then one setPrice overload. Each setPrice hides every button
 * and then shows one, so the last setPrice call decides which button is live. Clicks reach
 * onPurchaseButtonClicked, which passes mainProductSKU to _delegate, so both must be set before a
 * click.
 */
using UnityEngine;
using UnityEngine.UI;


public class Purchase_Package_Content_View : MonoBehaviour {

	public Purchase_Package_Content_View_Delegate _delegate;
	public Image _imgMainContent;
	public Button _btnPurchase;
    public Button _btnPurchaseAll;
    public Button _btnPurchaseFree;

    public GameObject _panelOneBookPrice;
    public Text _txtOneBookPrice;
    public GameObject _panelMoreBookPrice;
    public Text _txtMoreBookOriginPrice;
    public Text _txtMoreBookDiscountPrice;
    public Text _txtMoreBookDiscount;
    public Image _imgDisCount;
    public Image _imgFree;

    public string mainProductSKU;


	private void Start () {
		// All three buttons route to the same handler. Only which one is visible differs, and the
		// delegate is not told which button was pressed.
		_btnPurchase.onClick.AddListener(() => {
            onPurchaseButtonClicked();
		});

        _btnPurchaseAll.onClick.AddListener(() =>
        {
            onPurchaseButtonClicked();
        });

        _btnPurchaseFree.onClick.AddListener(() =>
        {
            onPurchaseButtonClicked();
        });
	}

    public void setPrice(string currency, float price)
    {
        _btnPurchaseFree.gameObject.SetActive(false);
        _btnPurchase.gameObject.SetActive(false);
        _btnPurchaseAll.gameObject.SetActive(false);

        _panelOneBookPrice.SetActive(true);
        _panelMoreBookPrice.SetActive(false);
        _imgDisCount.enabled = false;
        
        // An exact zero price shows the localized free label and the free button. Any other value
        // is formatted with two decimals, so currency "HKD" and 12.5 give "HKD $ 12.50".
        if (price == 0)
        {
            _txtOneBookPrice.text = TextLocalized.getText("STRING_Free_Product");
            _btnPurchaseFree.gameObject.SetActive(true);
            _imgFree.enabled = true;
        }
        else
        {
            _txtOneBookPrice.text = string.Format("{0} $ {1:0.00}", currency, price);
            _btnPurchase.gameObject.SetActive(true);
            _imgFree.enabled = false;
        }
    }

    /// <summary>
    /// Uses the two-price panel, with originPrice in the upper text and totalPrice in the lower
    /// one. A zero originPrice selects the free button. Otherwise isOneBook true picks the single
    /// purchase button with the free badge, and false picks the purchase-all button with the
    /// discount badge.
    /// </summary>
    public void setPrice(string currency, float originPrice, float totalPrice, bool isOneBook)
    {
        _btnPurchaseFree.gameObject.SetActive(false);
        _btnPurchase.gameObject.SetActive(false);
        _btnPurchaseAll.gameObject.SetActive(false);

        _panelOneBookPrice.SetActive(false);
        _panelMoreBookPrice.SetActive(true);
        _imgDisCount.enabled = false;
        _imgFree.enabled = false;

        if (originPrice == 0)
        {
            _txtMoreBookOriginPrice.text = TextLocalized.getText("STRING_Free_Product");
            _imgFree.enabled = true;

            _btnPurchaseFree.gameObject.SetActive(true);
        }
        else
        {
            _txtMoreBookOriginPrice.text = string.Format("{0} $ {1:0.00}", currency, originPrice);

            if (isOneBook)
            {
                _imgFree.enabled = true;
                _btnPurchase.gameObject.SetActive(true);
            }
            else
            {
                _imgDisCount.enabled = true;
                _btnPurchaseAll.gameObject.SetActive(true);
            }
        }

        _txtMoreBookDiscountPrice.text = string.Format("{0} $ {1:0.00}", currency, totalPrice);

        // This is the ratio of originPrice to totalPrice times ten, truncated: originPrice 80 and
        // totalPrice 100 give (int)(800/100) = 8, followed by the suffix.
        _txtMoreBookDiscount.text = string.Format("{0}折", (int)(originPrice * 10 / totalPrice));
        RectTransform _txtMoreBookDiscountRect = _txtMoreBookDiscount.gameObject.GetComponent<RectTransform>();
        Vector2 pos = _txtMoreBookDiscountRect.anchoredPosition;
        // Places the ratio text 25 units past the end of the lower price text, using that text's
        // preferredWidth, so the label follows the price whatever its length.
        pos.x = _txtMoreBookDiscountPrice.preferredWidth + _txtMoreBookDiscountPrice.gameObject.GetComponent<RectTransform>().anchoredPosition.x + 25f;
        _txtMoreBookDiscountRect.anchoredPosition = pos;
    }

    public void setPrice(string currency, float originPrice, float totalPrice)
    {
        setPrice(currency, originPrice, totalPrice, false);
    }

    /// <summary>
    /// Type "1" shows only the discount badge, "2" shows only the free badge, and any other value
    /// hides both.
    /// </summary>
    public void setPriceType(string priceType)
    {
        _imgDisCount.enabled = false;
        _imgFree.enabled = false;

        if (priceType.Equals("1"))
        {
            _imgDisCount.enabled = true;
        }
        else if (priceType.Equals("2"))
        {
            _imgFree.enabled = true;
        }
    }

    public void setMainProductSKU(string productSKU)
	{
		mainProductSKU = productSKU;

        // The cover sprite is chosen by SKU and by the text language of the selected profile.
        _imgMainContent.sprite = PurchaseXML.getSprite(productSKU, Profile.selectedProfile.profileConfig.textLang);
	}

	public void onPurchaseButtonClicked()
	{
        _delegate.Purchase_Package_Content_View_Clicked(this, mainProductSKU);
	}
}
