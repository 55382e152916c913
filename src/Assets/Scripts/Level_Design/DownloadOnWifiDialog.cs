/*
 * Wi-Fi download dialog whose behaviour all comes unchanged from DownloadDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadOnWifiDialog : DownloadDialog
{
}
