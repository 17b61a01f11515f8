/*
 * Declares one callback that passes a clicked int index; root_banner_info_controller passes 0 when
 * it closes.
 */
using UnityEngine;

public interface ButtonOnClickListener {
	void didButtonClicked (int index);
}
