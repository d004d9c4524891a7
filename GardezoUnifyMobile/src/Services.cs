namespace Gardezo.UnifyMobile.Services
{
}
