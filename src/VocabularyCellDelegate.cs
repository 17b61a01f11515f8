using UnityEngine;

/// <summary>
/// Button events from a vocabulary cell for its book.
/// </summary>
public interface VocabularyCellDelegate {
	void didButtonClicked(BookInfo mission, int status);
	void didButtonLevelClciked(BookInfo mission, string text);	
	void didButtonStoryBookClciked(BookInfo mission);
}
