/*
 * Declares the display state an item carries for system notifications and popups.
 */
namespace FBReader.Core.Interfaces
{
    public interface IDisplayedInSystemNotification
    {
        bool DisplayedInSystemNotification { get; set; }        
        byte ShowedInPopupCount { get; set; }
    }
}
