/*
 * Declares a member metadata record and the delegate shapes used by JSON mapping. Exporters write
 * an object to a JsonWriter, importers turn one input value into another, and a factory creates
 * IJsonWrapper instances. Exporters and importers each come in an untyped internal form and a
 * generic public form.
 */
using System;
using System.Reflection;

namespace AlleTo.Utils.LitJson
{
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public delegate IJsonWrapper WrapperFactory();
}
