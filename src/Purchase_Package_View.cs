/*
 * Builds a horizontal scroll list of package cards from a PurchaseProduct and forwards a chosen
 * card's purchase to its own delegate, together with a confirmation message. showView destroys the
 * previous cards and filters each data entry by ownership and by its showInList rule. It then
 * instantiates a card, with a split line between neighbours, lays them out left to right, and
 * prices each card from the store product list and Purchase_TierList. Each card's delegate is this
 * view, so clicks return through Purchase_Package_Content_View_Clicked. FixedUpdate toggles the
 * left and right arrow images from the scroll offset.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Purchase_Package_View : MonoBehaviour,Purchase_Package_Content_View_Delegate
{
	public Purchase_Package_View_Delegate _delegate;

	public GameObject _defaultCell;
    public GameObject _defaultSplitCell;
	public Button _btnClose;
    public Button _btnCloseBackground;
    public ScrollRect _scrollView;
    public Image _imgLeft;
    public Image _imgRight;

    /// <summary>
    /// Holds every instantiated card and split line in creation order. showView destroys all of
    /// them on each call.
    /// </summary>
    public List<GameObject> cells;

    private List<string> purchasedSKU;
    private List<string> nonPurchaseSKU;
    private string leftSideSKU;
    private string rightSideSKU;

	/// <summary>
	/// The lists are created here so they exist before the first showView call.
	/// </summary>
	public Purchase_Package_View()
	{
        cells = new List<GameObject>();
        purchasedSKU = new List<string>();
        nonPurchaseSKU = new List<string>();
	}

	private void Start()
	{
        _btnClose.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });

        _btnCloseBackground.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });
	}

    public void showView(PurchaseProduct m)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            Destroy(cells[i]);
        }
        cells.Clear();

        purchasedSKU.Clear();
        nonPurchaseSKU.Clear();

        // Resets the scroll so a list that is shown again starts at its left edge.
        _scrollView.content.anchoredPosition = Vector2.zero;

        // x is the running left edge for the next element. Cards sit at posY1 and split lines at
        // posY2.
        float x = 40f;
        float posY1 = -84f;
        float posY2 = -952f;

        foreach (PurchaseProductData data in m.datas)
        {
            string[] bookIDs = data.bookIDs.Split(',');

            bool hasPurchaed = false;
            // A single-book entry counts as owned when that one book is purchased.
            if (bookIDs.Length == 1)
            {
                hasPurchaed = GameManager.currentManager.getBook(bookIDs[0]).isPurchased;
            }
            else
            {
                // For a bundle, the scan stops once two unpurchased books are found. With one or
                // no book missing, the entry counts as owned and is skipped. For example, books
                // A,B,C with only C unpurchased give a count of 1, so the bundle is hidden.
                List<string> noPurchasedBook = new List<string>();
                foreach (string bookID in bookIDs)
                {
                    if (GameManager.currentManager.getBook(bookID).isPurchased == false)
                    {
                        noPurchasedBook.Add(bookID);
                    }

                    if (noPurchasedBook.Count > 1)
                    {
                        break;
                    }
                }

                if (noPurchasedBook.Count > 1)
                {
                    hasPurchaed = false;
                }
                else
                {
                    hasPurchaed = true;
                }
            }

            if (hasPurchaed) { continue; }

            // showInList is an optional rule. Alternatives separated by ';' are ORed, and the card
            // shows as soon as one holds. An alternative with a comma after its first character
            // holds if any of its comma terms holds; otherwise all of its '+' terms must hold. A
            // plain term holds when that book is purchased, and a term starting with '-' holds
            // when it is not. For example, "A+-B;C,D" shows the card when A is owned and B is not,
            // or when C or D is owned.
            if (data.showInList != null && data.showInList.Trim() != string.Empty)
            {
                bool showSKUContent = false;
                string[] ors = data.showInList.Trim().Split(';');
                for (int i = 0; i < ors.Length; i++)
                {
                    if (ors[i].Trim() != string.Empty)
                    {
                        if (ors[i].Trim().IndexOf(",") > 0)
                        {
                            string[] ands = ors[i].Trim().Split(',');
                            foreach (string and in ands)
                            {
                                if (and.Trim() != string.Empty)
                                {
                                    if (and.Trim().StartsWith("-"))
                                    {//必须排除
                                        if (!GameManager.currentManager.getBook(and.Trim().Replace("-",string.Empty)).isPurchased)
                                        {//符合条件
                                            showSKUContent = true;
                                            break;
                                        }
                                    }
                                    else
                                    {//必须包含
                                        if (GameManager.currentManager.getBook(and.Trim()).isPurchased)
                                        {//符合条件
                                            showSKUContent = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            string[] ands = ors[i].Trim().Split('+');
                            bool isExclude = false;
                            foreach (string and in ands)
                            {
                                if (and.Trim() != string.Empty)
                                {
                                    if (and.Trim().StartsWith("-"))
                                    {//必须排除
                                        if (GameManager.currentManager.getBook(and.Trim().Replace("-", string.Empty)).isPurchased)
                                        {//不符合条件
                                            isExclude = true;
                                            break;
                                        }
                                    }
                                    else
                                    {//必须包含
                                        if (GameManager.currentManager.getBook(and.Trim()).isPurchased == false)
                                        {//不符合条件
                                            isExclude = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (!isExclude)
                            {
                                showSKUContent = true;
                            }
                        }
                    }

                    if (showSKUContent)
                    {
                        break;
                    }
                }

                if (!showSKUContent)
                {
                    continue;
                }
            }

            // A split line comes before every card except the first, and it moves x forward by its
            // own width before the card is placed.
            if (cells.Count != 0)
            {
                GameObject spLine = Instantiate(_defaultSplitCell);
                spLine.SetActive(true);
                spLine.transform.SetParent(_scrollView.content);
                spLine.transform.localScale = Vector3.one;

                RectTransform _splitline = spLine.GetComponent<RectTransform>();
                _splitline.anchoredPosition = new Vector2(x, posY2);
                x += _splitline.sizeDelta.x;

                cells.Add(spLine);
            }

            // At the second card, cells already holds the first card and a split line, so
            // horizontal scrolling turns on only when there are at least two cards.
            _scrollView.horizontal = (cells.Count >= 2);

            GameObject item = Instantiate(_defaultCell);
            item.SetActive(true);
            item.transform.SetParent(_scrollView.content);
            item.transform.localScale = Vector3.one;

            RectTransform _item = item.GetComponent<RectTransform>();
            _item.anchoredPosition = new Vector2(x, posY1);
            cells.Add(item);

			string productSKU = data.aSKU;

            Purchase_Package_Content_View view = item.GetComponent<Purchase_Package_Content_View>();
            view._delegate = this;
            view.setMainProductSKU(productSKU);
            view.setPriceType(data.priceType);

            // If the store has no entry for the SKU, the card keeps price 0, currency "HKD" and an
            // empty locale.
            float purchasePrice = 0;
            string currency = "HKD";
	        string locale = string.Empty;

			if(InAppPurchaseManager.sharedManager.productList.ContainsKey(productSKU))
			{
				ProductInformation product = InAppPurchaseManager.sharedManager.productList[productSKU];
                purchasePrice = float.Parse(product.price);
                currency = product.Currency;
	            locale = product.Locale;
			}

            if (bookIDs.Length == 1)
            {
                string tempCurrency = currency;
                // For the ko_KR locale, the tier table is looked up with a "K" prefix on the
                // currency code.
                if (locale == "ko_KR")
                {
                    tempCurrency = "K" + currency;
                }
                // Compares the store price with this product's tier price. When the tier price is
                // not above the store price, the plain layout is used. Otherwise the store price
                // fills the upper text and the tier price the lower one, with the single-book
                // options.
                float originPrice = float.Parse(Purchase_TierList.getPrice(tempCurrency, PurchaseXML.getProductInfo(productSKU).tier));
                if (originPrice == purchasePrice || originPrice < purchasePrice)
                {
                    view.setPrice(currency, purchasePrice);
                }
                else
                {
                    view.setPrice(currency, purchasePrice, originPrice, true);
                }
            }
            else
            {
                // For a bundle, the lower price is the sum of the tier prices of each member
                // book's aSKU, and the upper text holds the bundle's store price. Members at 30
                // and 40 give 70.
                float totalPrice = 0;
                foreach (string bookID in bookIDs)
                {
                    BookInfo book = GameManager.currentManager.getBook(bookID);
                    string sku = book.basicInfo.aSKU;

                    string tempCurrency = currency;
                    if (locale == "ko_KR")
                    {
                        tempCurrency = "K" + currency;
                    }
                    totalPrice += float.Parse(Purchase_TierList.getPrice(tempCurrency, PurchaseXML.getProductInfo(sku).tier));
                }

                view.setPrice(currency, purchasePrice, totalPrice);
            }

            x += _item.sizeDelta.x;
        }

        // The content width is the last right edge plus a 39-unit margin, which matches the
        // 40-unit start.
        _scrollView.content.sizeDelta = new Vector2(x + 39f, _scrollView.content.sizeDelta.y);

        // The view activates itself only after the list has been built.
        this.gameObject.SetActive(true);
    }

    public void Purchase_Package_Content_View_Clicked(Purchase_Package_Content_View view,string productSKU)
    {
        string message;
        // SKUs containing "Books" use the pack message with the SKU itself. All others use the
        // single-product message with the book name found by getName.
        if (productSKU.Contains("Books"))
        {
            message = string.Format(TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Pack"),
                TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_More"), productSKU);
        }
        else
        {
            message = string.Format(TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase"), TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_One"), getName(productSKU));
        }

        _delegate.Purchase_Package_View_ProductDoPurchase(productSKU, message);
    }

    public string getName(string sku)
    {
        // Returns the name of the first book whose aSKU or iSKU contains sku as a substring, or an
        // empty string when no book does.
        foreach (BookInfo book in GameManager.currentManager.getBookList())
        {
            if (book.basicInfo.aSKU.Contains(sku))
            {
                return book.bookName;
            }
            else if (book.basicInfo.iSKU.Contains(sku))
            {
                return book.bookName;
            }
        }

        return string.Empty;
    }

    private void FixedUpdate()
    {
        // The left arrow shows when the content is scrolled left of its origin. The right arrow
        // shows while the content still reaches past the right edge. With content width 2000 and a
        // getNatSize width of 1000, x 0 gives -1000 > -2000, so it is shown; x -1000 gives -2000,
        // which is not greater, so it is hidden.
        _imgLeft.gameObject.SetActive(_scrollView.content.anchoredPosition.x < 0);
        _imgRight.gameObject.SetActive(_scrollView.content.anchoredPosition.x - ETMethod.getNatSize(_scrollView.GetComponent<RectTransform>()).x > -_scrollView.content.sizeDelta.x);
    }
}
