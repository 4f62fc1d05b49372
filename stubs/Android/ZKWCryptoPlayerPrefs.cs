// Stand-in for the ZKWCryptoPlayerPrefs plug-in (encrypted PlayerPrefs): GameManager and GameController import it and call nothing.
namespace ZKWCryptoPlayerPrefs { }
