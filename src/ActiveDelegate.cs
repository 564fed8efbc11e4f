// 화면(UI) 하나를 켜고(true) 끄는(false) 함수: ScreenChanger 의 UI 스택에 쌓인다.
public delegate void ActiveDelegate(bool bActive);
