// Stand-in for the backend SDK's model (SyriLin.Sdk.Core.Model.*, .Serialization): the system fields every item has,
// the change-tracking Item, the create result and the ServerIgnore attribute with the serializer that honours it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SyriLin.Sdk.Core.Model.Interfaces;

namespace SyriLin.Sdk.Core.Model.Interfaces
{
    public interface IDataItem
    {
        Guid Id { get; set; }
        DateTime CreatedAt { get; set; }
        DateTime ModifiedAt { get; set; }
        Guid CreatedBy { get; set; }
        Guid ModifiedBy { get; set; }
    }
}

namespace SyriLin.Sdk.Core.Model.Base
{
    public class DataItem : IDataItem
    {
        public Guid Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ModifiedAt { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid ModifiedBy { get; set; }
    }

    /// <summary>A data item that records the names of the properties changed since it was loaded or marked.</summary>
    public class Item : DataItem, INotifyPropertyChanged
    {
        protected readonly HashSet<string> changedProperties = new HashSet<string>();
        private readonly Dictionary<string, object> dynamicValues = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonIgnore]
        public bool IsObjectModified
        {
            get { return this.changedProperties.Count > 0; }
        }

        /// <summary>Reads or writes a property by name; names the type lacks are kept as dynamic values.</summary>
        public object this[string property]
        {
            get
            {
                var info = this.GetType().GetProperty(property);
                object value;
                return info != null ? info.GetValue(this) : (this.dynamicValues.TryGetValue(property, out value) ? value : null);
            }

            set
            {
                var info = this.GetType().GetProperty(property);
                if (info != null && info.CanWrite)
                {
                    info.SetValue(this, value);
                    return;
                }

                this.dynamicValues[property] = value;
                this.OnPropertyChanged(property);
            }
        }

        public void MarkObjectAsNotModified()
        {
            this.changedProperties.Clear();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.changedProperties.Add(propertyName);
            this.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            this.OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected virtual void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>Called once an item has been filled from a store; nothing more to do in the base.</summary>
        protected virtual void OnItemInitialized()
        {
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // An item read from the server matches it, so it starts unmodified.
            this.MarkObjectAsNotModified();
        }
    }
}

namespace SyriLin.Sdk.Core.Model.Result
{
    public class CreateResultItem
    {
        public Guid Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ModifiedAt { get; set; }
        public Guid CreatedBy { get; set; }
    }
}

namespace SyriLin.Sdk.Core.Serialization
{
    /// <summary>Marks a property that is kept on the client only and never sent to the server.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ServerIgnoreAttribute : Attribute
    {
    }

    internal static class Json
    {
        public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new ServerIgnoreResolver() });

        private class ServerIgnoreResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<ServerIgnoreAttribute>() != null)
                {
                    property.Ignored = true;
                }

                return property;
            }
        }
    }
}
