/*
 * Mobile-data download dialog that adds nothing to the inherited DownloadDialog behaviour.
 */
using UnityEngine;

public class DownloadOnMobileDataDialog : DownloadDialog
{
}
