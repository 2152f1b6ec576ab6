/// <summary>
/// Stamps the current user's ID on a non-null search request, tags it "[GS]" and sends it with the
/// caller's callback.
/// </summary>
public class GameSearch
{
    public static void Search( GameSearchInfo gsi, ClientControl.D_Callback_JTI callback )
    {
        if (gsi == null)
        {
            return;
        }
        JsonTI jti = new JsonTI();
        gsi.userID = User.GetUserID();
        jti.gsi = gsi;
        jti.type = "[GS]";
        ClientControl.Send( jti , callback);
    }
}
