// Stand-in for the MsgPack plug-in's ObjectPacker: Pack/Unpack<T> handed on to the MessagePack package; plain objects are packed as maps of their instance fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		private static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(
			CompositeResolver.Create(NativeDateTimeResolver.Instance, BuiltinResolver.Instance, DynamicEnumResolver.Instance, DynamicGenericResolver.Instance, PublicFieldsResolver.Instance));

		public byte[] Pack(object o)
		{
			Type type = o == null ? typeof(object) : o.GetType();
			return MessagePackSerializer.Serialize(type, o, Options);
		}

		// Broken data surfaces as FormatException, which the callers catch
		public T Unpack<T>(byte[] buf)
		{
			try
			{
				return MessagePackSerializer.Deserialize<T>(buf, Options);
			}
			catch (MessagePackSerializationException e)
			{
				throw new FormatException(e.Message, e);
			}
		}

		private class PublicFieldsResolver : IFormatterResolver
		{
			public static readonly PublicFieldsResolver Instance = new PublicFieldsResolver();

			public IMessagePackFormatter<T> GetFormatter<T>()
			{
				return PublicFieldsFormatter<T>.Instance;
			}
		}

		private class PublicFieldsFormatter<T> : IMessagePackFormatter<T>
		{
			public static readonly PublicFieldsFormatter<T> Instance = new PublicFieldsFormatter<T>();

			private readonly FieldInfo[] fields = FindFields();

			// Instance fields, private ones of base classes too; delegate and abstract-typed fields are not carried
			private static FieldInfo[] FindFields()
			{
				List<FieldInfo> result = new List<FieldInfo>();
				for (Type type = typeof(T); type != null && type != typeof(object); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					{
						Type fieldType = field.FieldType;
						if (typeof(Delegate).IsAssignableFrom(fieldType) || (fieldType.IsAbstract && !fieldType.IsInterface))
						{
							continue;
						}
						if (result.Exists(f => f.Name == field.Name))
						{
							continue;
						}
						result.Add(field);
					}
				}
				return result.ToArray();
			}

			public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
			{
				if (value == null || typeof(T).IsAbstract || typeof(T).IsInterface)
				{
					writer.WriteNil();
					return;
				}
				writer.WriteMapHeader(fields.Length);
				foreach (FieldInfo field in fields)
				{
					writer.Write(field.Name);
					MessagePackSerializer.Serialize(field.FieldType, ref writer, field.GetValue(value), options);
				}
			}

			public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
			{
				if (reader.TryReadNil())
				{
					return default(T);
				}
				if (typeof(T).IsAbstract || typeof(T).IsInterface)
				{
					reader.Skip();
					return default(T);
				}
				object result = RuntimeHelpers.GetUninitializedObject(typeof(T));
				ConstructorInfo ctor = typeof(T).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
				if (ctor != null)
				{
					ctor.Invoke(result, null);
				}
				int count = reader.ReadMapHeader();
				for (int i = 0; i < count; i++)
				{
					string name = reader.ReadString();
					FieldInfo field = Array.Find(fields, f => f.Name == name);
					if (field == null)
					{
						reader.Skip();
						continue;
					}
					field.SetValue(result, MessagePackSerializer.Deserialize(field.FieldType, ref reader, options));
				}
				return (T)result;
			}
		}
	}
}
