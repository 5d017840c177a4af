/*
 * Holds a single user name string, exposed as UserName.
 */
namespace StreamApiTestClient.Models
{
    public class User
    {   
        public string UserName { get; set;}
    }
}
