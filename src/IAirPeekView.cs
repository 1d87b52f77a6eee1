/*
 * Lets a presenter show text and set an AirPeekStatus on its view.
 */
namespace SelvoNix
{
    public interface IAirPeekView
    {
		void ShowMessage(string msg);
		void SetStatus(AirPeekViewDataModel.AirPeekStatus status);
	}
}
