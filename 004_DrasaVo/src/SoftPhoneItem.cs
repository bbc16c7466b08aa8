/*
 * Holds a softphone entry: a key and a title plus run and selected flags. Every member is a plain
 * read-write property over a private field.
 */
namespace DrasaVo
{
    public class Softphoneitem
    {
        private bool isrun;
        private bool isselected;
        private string key;
        private string title;


        /// <summary>
        /// Both flags start false; key and title are stored exactly as passed.
        /// </summary>
        public Softphoneitem(string key, string title)
        {
            this.isselected = false;
            this.isrun = false;
            this.key = key;
            this.title = title;

        }
        public bool ISRUN
        {
            set { this.isrun = value; }
            get { return isrun; }
        }
        public bool ISSELECTED
        {
            set { this.isselected = value; }
            get { return isselected; }
        }

        public string Key
        {
            set { this.key = value; }
            get { return key; }
        }
        public string Title
        {
            set { this.title = value; }
            get { return title; }
        }

    }
}
