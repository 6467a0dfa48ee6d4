/*
 * Names integer result codes: zero means success, one code is positive, and each value from -1 to
 * -22 marks a distinct failure.
 */
namespace caldevo {
public class zkfverrdef {
  /// <summary>
  /// The constructor does nothing, since every member is static and instances hold no state.
  /// </summary>
  public zkfverrdef() {
  }
  /// <summary>
  /// This is the only positive code, so a result &lt; 0 failure check lets it pass while result ==
  /// MIMERA_ERR_OK does not.
  /// </summary>
  public static int MIMERA_ERR_ALREADY_INIT = 1;
  /// <summary>
  /// These fields are static but neither const nor readonly, so a comparison uses whatever value
  /// they hold at that moment.
  /// </summary>
  public static int MIMERA_ERR_OK = 0;
  public static int MIMERA_ERR_INITLIB = -1;
  public static int MIMERA_ERR_INIT = -2;
  public static int MIMERA_ERR_NO_DEVICE = -3;
  public static int MIMERA_ERR_NOT_SUPPORT = -4;
  public static int MIMERA_ERR_INVALID_PARAM = -5;
  public static int MIMERA_ERR_OPEN = -6;
  public static int MIMERA_ERR_INVALID_HANDLE = -7;
  public static int MIMERA_ERR_CAPTURE = -8;
  public static int MIMERA_ERR_EXTRACT_FP = -9;
  public static int MIMERA_ERR_ABSORT = -10;
  public static int MIMERA_ERR_MEMORY_NOT_ENOUGH = -11;
  public static int MIMERA_ERR_BUSY = -12;
  public static int MIMERA_ERR_ADD_FINGER = -13;
  public static int MIMERA_ERR_DEL_FINGER = -14;
  public static int MIMERA_ERR_ADD_VEIN = -15;
  public static int MIMERA_ERR_DEL_VEIN = -16;
  public static int MIMERA_ERR_FAIL = -17;
  public static int MIMERA_ERR_CANCEL = -18;
  public static int MIMERA_ERR_EXTRACT_FV = -19;
  public static int MIMERA_ERR_VERIFY_FP = -20;
  public static int MIMERA_ERR_VERIFY_FV = -21;
  /// <summary>
  /// -22 is the lowest code defined here.
  /// </summary>
  public static int MIMERA_ERR_MERGE = -22;
}

}
