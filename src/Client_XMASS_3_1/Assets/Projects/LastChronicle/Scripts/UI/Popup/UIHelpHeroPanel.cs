/*
 * Hero help panel; paging comes unchanged from UIHelpPanel with its own tip objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHelpHeroPanel : UIHelpPanel
{
}
