/*
 * Declares callbacks for a TestContentCell.status change and for a failed helper match.
 */
using UnityEngine;

public interface TestContentCellDelegate {
	void didTestContentCellStatusChange(TestContentCell.status status);
	void didHelperFailMatch();
}
