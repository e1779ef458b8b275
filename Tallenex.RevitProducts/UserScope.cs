namespace Tallenex.RevitProducts
{
    /// <summary>Whose add-in folder: the one every user of the machine loads, or the current user's.</summary>
    public enum UserScope
    {
        AllUsers,
        CurrentUser
    }
}
