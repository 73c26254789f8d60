/// <summary>
/// Several unrelated enums: joystick input mode, regions, answer outcomes, hash and cipher choices,
/// permission names and a submission status.
/// </summary>
public enum JoystickMode { DIGITAL, ANALOG }
/// <summary>
/// No member has an explicit value, so each region's integer is its position from 0, and inserting
/// a member shifts the value of every member after it.
/// </summary>
public enum FranceRegion
{
  REGION_ALSACE ,
  REGION_AQUITAINE,
  REGION_AUVERGNE,
  REGION_BOURGOGNE,
  REGION_BRETAGNE,
  REGION_CENTRE,
  REGION_CHAMPAGNE_ARDENNE,
  REGION_CORSE,
  REGION_FRANCHE_COMTE,
  REGION_GUADELOUPE,
  REGION_GUYANE,
  REGION_ILE_DE_FRANCE,
  REGION_LANGUEDOC_ROUSSILLON,
  REGION_LIMOUSIN ,
  REGION_LORRAINE,
  REGION_MARTINIQUE ,
  REGION_MAYOTTE,
  REGION_MIDI_PYRENEES,
  REGION_NORD_PAS_DE_CALAIS,
  REGION_BASSE_NORMANDIE,
  REGION_HAUTE_NORMANDIE ,
  REGION_PAYS_DE_LA_LOIRE,
  REGION_PICARDIE,
  REGION_POITOU_CHARENTE,
  REGION_PROVENCE_ALPES_COTE_D_AZUR ,
  REGION_REUNION ,
  REGION_RHONE_ALPES,
}
public enum AnswerType { GOOD, WRONG, TIME_OUT }

public enum HASH_METHOD_t{ MD5, SHA256, SHA512 }
public enum ENCRYPT_METHOD_t{ DES, TRIPLE_DES, AES }

/// <summary>
/// Member names are lowercase, so ToString() returns those exact strings.
/// </summary>
public enum MEFacebookReadPermissions { email, user_birthday, user_photos, user_likes }
public enum MEFacebookWritePermissions { publish_stream, publish_actions }

public enum Questions_Sended_t { WAITING, VALIDATE, REFUSED}
