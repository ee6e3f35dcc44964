/*
 * Maps in-app purchase products to repair-kit amounts and translates between IAPType values and
 * Apple or Google product id strings. Every lookup scans IAPTypeData_, whose rows are indexed by
 * IAPType, and GetActiveIAPServiceType fixes the service to Google.
 */
using UnityEngine;

public static class ClawShopPurchase {
	#region //Number definitions
	public static int UnavailablePrice_ = -1;
	#endregion //Number definitions

	public struct IAPTypeData {
		public int repairKitsGained_;
		public string appleProductId_;
		public string googleProductId_;
        
        public IAPTypeData(int repairKitsGained, string appleProductId, string googleProductId) {
			repairKitsGained_ = repairKitsGained;
			appleProductId_ = appleProductId;
			googleProductId_ = googleProductId;
		}
	}

	public enum IAPServiceType {
		Apple,
		Google,
		IAPServiceTypes,
		Undefined,
	}

	public enum IAPType {
		RepairKitIAP0,
		RepairKitIAP1,
		RepairKitIAP2,
		RepairKitIAP3,
		RepairKitIAP4,
		IAPTypes,
		Undefined,
	}
	/// <summary>
	/// Row order must match IAPType, since lookups cast the enum to an index; for example the
	/// Google id "50" maps to RepairKitIAP3 and 50 kits.
	/// </summary>
	public static IAPTypeData[] IAPTypeData_ = new IAPTypeData[(int) IAPType.IAPTypes] {
		//								repairKitsGained	appleProductId			googleProductId
		new IAPTypeData(				5,					"Crane5",				"5"),
		new IAPTypeData(				10,					"Crane10",				"10"),
		new IAPTypeData(				15,					"Crane15",				"15"),
		new IAPTypeData(				50,					"Crane50",				"50"),
		new IAPTypeData(				100,				"Crane100",				"100"),
	};

	/// <summary>
	/// Returns the first row whose Apple id equals the argument, or Undefined when none matches.
	/// </summary>
	public static IAPType GetIAPTypeForAppleProductId(string appleProductId) {
		var iapType = IAPType.Undefined;
		for (var index = 0; index < (int) IAPType.IAPTypes; ++index) {
			if (IAPTypeData_[index].appleProductId_ == appleProductId) {
				iapType = (IAPType) index;
				break;
			}
		}
		return iapType;
	}

	public static IAPType GetIAPTypeForGoogleProductId(string googleProductId) {
		var iapType = IAPType.Undefined;
		for (var index = 0; index < (int) IAPType.IAPTypes; ++index) {
			if (IAPTypeData_[index].googleProductId_ == googleProductId) {
				iapType = (IAPType) index;
				break;
			}
		}
		return iapType;
	}

	/// <summary>
	/// For Undefined or the IAPTypes value no case assigns, so the array holds only nulls.
	/// </summary>
	public static string[] GetIAPProductIds(IAPServiceType serviceType) {
		var iapNumber = (int) IAPType.IAPTypes;
		var productIds = new string[iapNumber];
		for (var index = 0; index < iapNumber; ++index) {
			switch (serviceType) {
			case IAPServiceType.Apple: {
				productIds[index] = IAPTypeData_[index].appleProductId_;
				break;
			}
			case IAPServiceType.Google: {
				productIds[index] = IAPTypeData_[index].googleProductId_;
				break;
			}
			case IAPServiceType.Undefined: {
				break;
			}
			}
		}
		return productIds;
	}

	/// <summary>
	/// There is no break on a match, so the last matching row wins. With Undefined the error is
	/// logged once per row, and the IAPTypes value falls through silently; both return Undefined.
	/// </summary>
	public static IAPType GetIAPTypeForServiceAndProductId(IAPServiceType serviceType, string searchProductId) {
		var iapType = IAPType.Undefined;
		for (var index = 0; index < (int) IAPType.IAPTypes; ++index) {
			switch (serviceType) {
			case IAPServiceType.Apple: {
				if (IAPTypeData_[index].appleProductId_ == searchProductId) {
					iapType = (IAPType) index;
				}
				break;
			}
			case IAPServiceType.Google: {
				if (IAPTypeData_[index].googleProductId_ == searchProductId) {
					iapType = (IAPType) index;
				}
				break;
			}
			case IAPServiceType.Undefined: {
				Debug.LogError("Undefined IAPServiceType: " + serviceType.ToString());
				break;
			}
			}
		}
		return iapType;
	}

	/// <summary>
	/// iapType must be a real product from 0 to 4; its two trailing enum values index past the
	/// table. An Undefined or IAPTypes service gives an empty string.
	/// </summary>
	public static string GetProductIdForServiceAndIAPType(IAPServiceType serviceType, IAPType iapType) {
		var productId = string.Empty;
		switch (serviceType) {
		case IAPServiceType.Apple: {
			productId = IAPTypeData_[(int) iapType].appleProductId_;
			break;
		}
		case IAPServiceType.Google: {
			productId = IAPTypeData_[(int) iapType].googleProductId_;
			break;
		}
		case IAPServiceType.Undefined: {
			Debug.LogError("Undefined IAPServiceType: " + serviceType.ToString());
			break;
		}
		}
		return productId;
	}

	public static IAPServiceType GetActiveIAPServiceType() {
		return IAPServiceType.Google;
	}
}
