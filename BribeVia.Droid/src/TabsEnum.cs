namespace BribeVia.Droid
{
    // The tabs in bottom-bar and pager order; HOME and EXPLORE are the tabs that UserListActivity's
    // "See outfits" and "Create" buttons lead to.
    public enum TabsEnum
    {
        Profile,
        Discover,
        Create,
        Products,
        Outfits,
        HOME = Outfits,
        EXPLORE = Create
    }
}
