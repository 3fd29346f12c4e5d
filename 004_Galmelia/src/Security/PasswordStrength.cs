/*
 * Three strength levels, ordered Weak 0, Medium 1, Strong 2.
 */
namespace Galmelia.Security
{
    public enum PasswordStrength 
    {
        Weak,
        Medium,
        Strong
    }       
}
