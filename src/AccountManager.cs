// 계정 인증 종류(EAuthType)는 AccountInfo 에 있다: AccountManager 는 그 이름.
global using AccountManager = AccountInfo;
