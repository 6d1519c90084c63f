/*
 * Back-navigation contract that pairs the CanGoBack query with the GoBack action.
 */
namespace PrideNo.Interface;

public interface IPageBack
{
    bool CanGoBack();
    void GoBack();
}
