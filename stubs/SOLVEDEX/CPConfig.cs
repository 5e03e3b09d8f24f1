// Stand-in for the SOLVEDEX cross-promotion library (SOLVEDEX.CPConfig, SOLVEDEX.CrossPromotion): a promo that loads at once and is shown or hidden on request.
namespace SOLVEDEX
{
	public class CPConfig
	{
		private static CPConfig _instance;

		public static CPConfig Instance
		{
			get
			{
				if (_instance == null)
					_instance = new CPConfig();
				return _instance;
			}
		}

		public bool IsReady { get; private set; }
		public bool IsShowing { get; private set; }

		public void LoadCrossPromo()
		{
			IsReady = true;
		}

		public void ShowCrossPromo()
		{
			if (!IsReady || IsShowing)
				return;
			IsShowing = true;
		}

		public void HideCrossPromo()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
		}

		// Host/test side: not loaded, not showing (between tests).
		public static void Reset()
		{
			_instance = null;
			CrossPromotion.Reset();
		}
	}

	public static class CrossPromotion
	{
		public static bool HasDataTrackingConsent { get; private set; }

		public static void GiveDataTrackingConsent(bool consent)
		{
			HasDataTrackingConsent = consent;
		}

		internal static void Reset()
		{
			HasDataTrackingConsent = false;
		}
	}
}
