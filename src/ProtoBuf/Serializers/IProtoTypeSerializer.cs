namespace ProtoBuf.Serializers {
	using System;

#if FEAT_IKVM
	using Type = IKVM.Reflection.Type;
#else
	using Meta;
#endif
	interface IProtoTypeSerializer : IProtoSerializer {
		bool HasCallbacks(TypeModel.CallbackType callbackType);
		bool CanCreateInstance();
		object CreateInstance(ProtoReader source);
		void Callback(object value, TypeModel.CallbackType callbackType, SerializationContext context);
	}
}
