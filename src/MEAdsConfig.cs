/*
 * Plain serializable settings record: each service has an on switch, false by default, and its
 * ids, empty strings by default; nothing here reads or checks them.
 */
using UnityEngine;

/// <summary>
/// Ad and analytics settings of one device kind, read by MEAds.
/// </summary>
[System.Serializable]
public class MEAdsConfig
{
	public bool		m_enableTapjoy = false;
	public string	m_tapjoyAppId = string.Empty;
	public string	m_tapjoySecretKey = string.Empty;

	public bool		m_enableChartBoost = false;
	public string	m_chartboostAppId = string.Empty;
	public string	m_chartboostAppSignature = string.Empty;

	public bool		m_enableFlurry = false;
	public string	m_flurryAppId = string.Empty;

	/// <summary>
	/// Main1000e turns this switch and the other three on, and shares one instance across PC,
	/// Android and iOS.
	/// </summary>
	public bool		m_enableAdWhirl = false;
	public string	m_adwhirlPublisherId = string.Empty;
	public bool		m_enableAdWhirlJumpTap = false;
	public string	m_adwhirlJumptapPublisherId = string.Empty;
	public string	m_adwhirlJumptapSiteId = string.Empty;
	public string	m_adwhirlJumptapSpotId = string.Empty;
}
