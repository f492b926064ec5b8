
/// <summary>
/// Supplies the saved username to login commands, but only while Enabled. LoginManager turns it on
/// in UsernameLogin and off in AutoLogin. When it is disabled, the command's Username is left
/// untouched.
/// </summary>
public class UsernameProvider : AuthTokenProvider
{
    public string Username;

    public override void Populate(AllInOneLoginCommand command)
    {
        if(Enabled)
        {
            command.Username = Username;
        }
    }
}
