using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the store list: the book's purchase picture. A tap reports the product to the delegate.
/// </summary>
public class PurchaseCell : MonoBehaviour {

	private PurchaseCellDelegate _delegate;
	private PurchaseProduct _product;

	public Button _btnSelf;
	public Image _imgContent;

	public void setDelegate(PurchaseCellDelegate _delegate)
	{
		this._delegate = _delegate;
	}

	/// <summary>
	/// The picture follows the profile's text language, with the book's fallback.
	/// </summary>
	public void setProduct(PurchaseProduct product)
	{
		_product = product;
		BookInfo book = GameManager.currentManager.getBook (product.bookID);
		_imgContent.sprite = book.getPurchaseSprite (Profile.selectedProfile.profileConfig.textLang);
	}

	void Start()
	{
		_btnSelf.onClick.AddListener(() => {
			didPurchaseCellClicked();
		});
	}

	public void didPurchaseCellClicked()
	{
		if (_delegate != null) {
			_delegate.didPurchaseCellDelegateClicked(_product);
		}
	}
}
