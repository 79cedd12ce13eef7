using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Welletec.AU.PersonalNews {
    public class PersonalNews : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Title {
            get {
                return title;
            }
            set {
                // Throws on a null title. A leading caret hides the message whatever its date and is
                // stripped: "^Update" becomes "Update", unpublished.
                ishidden = value.StartsWith("^");//признак публикации, если заголовок сообщения начинается с карета(^), значит сообщение не публикуется.
                ispublished = !ishidden && creationtime <= DateTime.Now;
                title = ishidden ? value.Substring(1) : value;
                NotifyPropertyChanged();
            }
        }
        private string title;
        private bool ishidden;

        public DateTime CreationTime {
            get {
                return creationtime;
            }
            set {
                // A future date keeps the message hidden until a load after that date; a caret in
                // the title keeps it hidden in any case.
                ispublished = !ishidden && value <= DateTime.Now;//если дата публикации больше текущей, значит сообщение не публикуется.
                creationtime = value;
                NotifyPropertyChanged();
            }
        }
        private DateTime creationtime;

        public NewsContentType ContentType {
            get {
                return contenttype;
            }
            set {
                contenttype = value;
                NotifyPropertyChanged();
            }
        }
        private NewsContentType contenttype;

        public string Body {
            get {
                return body;
            }
            set {
                body = value;
                NotifyPropertyChanged();
            }
        }
        private string body;

        public string Link {
            get {
                return link;
            }
            set {
                link = value;
                NotifyPropertyChanged();
            }
        }
        private string link;

        /// <summary>
        /// IsLatest and IsPublished are excluded from JSON by the attribute; they are set while
        /// loading.
        /// </summary>
        [JsonIgnore]
        public bool IsLatest {
            get {
                return islatest;
            }
            set {
                islatest = value;
                NotifyPropertyChanged();
            }
        }
        private bool islatest;

        [JsonIgnore]
        public bool IsPublished {
            get {
                return ispublished;
            }
            set {
                ispublished = value;
                NotifyPropertyChanged();
            }
        }
        private bool ispublished;

        public PersonalNews() {

        }

        public PersonalNews GetPersonalNews(string Title, DateTime CreationTime, NewsContentType ContentType, string Body, string Link) {
            this.Title = Title;
            this.CreationTime = CreationTime;
            this.ContentType = ContentType;
            this.Body = Body;
            this.Link = Link;
            return this;
        }
    }
}
