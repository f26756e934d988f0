/*
 * Wraps a remote path string and resolves it once through an SSH helper, caching the result.
 * Equality, hashing, concatenation and string conversion all use the raw untranslated text, so
 * instances with the same text compare equal whatever their translation state.
 */
namespace TallyConsoleApplication.SSH_handler
{
    public class RemotePath
    {
        string path;
        bool translated;
        string translatedPath;
        TsiSSH _ssh;
        public string Translate(string ip)
        {
            // The first call's ip decides the cached value; later calls return it unchanged even
            // when given a different ip.
            if (translated)
            {
                return translatedPath;
            }
            translatedPath = _ssh.GetRemotePath(ip, path);
            translated = true;
            return translatedPath;
        }

        public RemotePath(TsiSSH ssh, string rp)
        {
            _ssh = ssh;
            path = rp;
            translated = false;
        }

        public bool Contains(string p)
        {
            return path.Contains(p);
        }

        /// <summary>
        /// Compares only the raw path text; a null RemotePath equals only another null.
        /// </summary>
        public static bool operator == (RemotePath a, RemotePath b)
        {
            return ReferenceEquals(a, b) || ((object)a != null && (object)b != null && a.path == b.path);
        }

        public static bool operator != (RemotePath a, RemotePath b)
        {
            return !(a == b);
        }

        public static bool operator == (RemotePath a, string b)
        {
            // Unlike the RemotePath overload, a null left operand makes this read path on null and
            // throw NullReferenceException.
            return a.path == b;
        }

        public static bool operator != (RemotePath a, string b)
        {
            return a.path != b;
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if ((obj == null) || !(GetType().Equals(obj.GetType())))
            {
                return false;
            }
            else
            {
                RemotePath rp = ((RemotePath)obj);
                return (path) == (rp.path);
            }
        }

        public override int GetHashCode()
        {
            // Hashes the same raw text that Equals compares, so equal instances give equal hash
            // codes.
            return path.GetHashCode();
        }

        public static string operator + (RemotePath a, RemotePath b)
        {
            return a.path + b.path;
        }

        public static string operator + (RemotePath a, string b)
        {
            return a.path + b;
        }

        public static implicit operator string(RemotePath rp) 
        {
            // Yields the untranslated path; Translate gives the remote form.
            return rp.path;
        }
    }
}
