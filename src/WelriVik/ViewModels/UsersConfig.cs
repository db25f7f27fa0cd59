using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// User credential configuration for camera authentication
    /// </summary>
    public class UserCredential
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Role { get; set; } = "";  // Administrator, Operator, User, etc.
    }

    /// <summary>
    /// Container for user credentials configuration file
    /// </summary>
    public class UsersConfig
    {
        /// <summary>
        /// Starts empty, so a deserialized file without a Users entry still yields an empty list
        /// rather than null.
        /// </summary>
        public List<UserCredential> Users { get; set; } = new List<UserCredential>();
    }
}
