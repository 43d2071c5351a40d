/// <summary>
/// Three small contracts: string-pair extra assets, reflective editor value setting, and typed
/// resource loading by path.
/// </summary>
public interface IExtraAsset
{
	StructUtils.Tuple<string, string>[] GetExtraAssets();
}

public interface IJsonSpecialType
{
	void SetEditorValue(ref object inst, System.Reflection.MemberInfo member, object val);
}

public interface IResourceLoad
{
	string GetResourceFolder();
	T Load<T>(string path) where T : UnityEngine.Object;
}
