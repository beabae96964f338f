// Stand-in for EasyMobile's in-app purchasing, the app store's billing. Not EasyMobile's code.
namespace EasyMobile
{
    public static class InAppPurchasing
    {
    }
}
