using System;

namespace ZalroZa.Utils
{
    /// <summary>
    /// An address whose path and fragment can be changed; ToString gives the whole address.
    /// </summary>
    public class URL
    {
        private readonly UriBuilder _Builder;

        public URL(string address)
        {
            _Builder = new UriBuilder(address);
        }

        public string Path
        {
            get { return _Builder.Path; }
            set { _Builder.Path = value; }
        }

        public string Fragment
        {
            get { return _Builder.Fragment; }
            set { _Builder.Fragment = value; }
        }

        public override string ToString()
        {
            return _Builder.Uri.ToString();
        }
    }
}
