// PopupMessageBox 의 버튼 구성.
public enum MessageBoxType
{
	MBT_Confirm,
	MBT_Cancel,
	MBT_Both,
}
