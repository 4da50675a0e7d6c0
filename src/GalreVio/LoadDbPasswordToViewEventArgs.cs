/*
 * Carries a saved database password, held as a SecureString, to whoever shows it. It also carries
 * a flag that is true when the password belongs to the central database and false when it belongs
 * to the destination one. Both values are set once in the constructor and can only be read from
 * outside.
 */
using System.Security;

namespace RenteZo
{
        public class LoadDbPasswordToViewEventArgs
        {
            private SecureString _password;

            private bool _forCentralDatabase;

            public LoadDbPasswordToViewEventArgs(SecureString password, bool forCentralDatabase)
            {
                _password = password;
                _forCentralDatabase = forCentralDatabase;
            }

            public SecureString Password
            {
                get
                {
                    return _password;
                }
                private set
                {
                    _password = value;
                }
            }

            public bool ForCentralDatabase
            {
                get
                {
                    return _forCentralDatabase;
                }
                private set
                {
                    _forCentralDatabase = value;
                }
            }
        }

}
