/*
 * Singleton that swaps the shaders on a GameObject's renderer materials, replacing each material's
 * shader with one looked up by the same name. The lookup searches the array given to
 * PreLoadShaders first, then falls back to Shader.Find. It uses the first preloaded shader when
 * the name is not found or resolves to the internal error shader. PreLoadShaders therefore has to
 * be called before any Set method. The Set methods can also enable each renderer and activate the
 * root object.
 */
using UnityEngine;

public class ShaderMounter : SingleFramework<ShaderMounter>
{
    /// <summary>
    /// Assigned only by PreLoadShaders; index 0 doubles as the fallback shader, so the array must
    /// be non-empty.
    /// </summary>
    private Shader[] CustomShaders;
    //通过预加载的方式或着通过索引的方式获取Shader
    public Shader _GetShaderWithName(string shaderName)
    {
        // Linear search by exact name, where the first match wins if names repeat; it requires
        // PreLoadShaders to have run.
        for (int i = 0; i < CustomShaders.Length; i++)
        {
            if (CustomShaders[i].name == shaderName)
            {
                return CustomShaders[i];
            }
        }
        Shader shader = _GetShaderWithSystem(shaderName);
        if (shader == null || shader.name == "Hidden/InternalErrorShader")
            shader = CustomShaders[0];
        return shader;
    }
    //通过系统api中的Find方法来获取Shader
    public Shader _GetShaderWithSystem(string shaderName)
    {
        return Shader.Find(shaderName);
    }

    public  void SetSkinnedMeshRenderer(GameObject clone_pet_object, bool isSetObjActive)
    {
        // The root is activated inside the loop, so activation happens only when at least one
        // renderer of this type is found.
        SkinnedMeshRenderer[] skmrs = clone_pet_object.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skmrs.Length; i++)
        {
            if (isSetObjActive)
            {
                skmrs[i].enabled = true;
                clone_pet_object.SetActive(true);
            }
            // Renderer.materials hands back per-renderer material instances, so the shader change
            // affects this object rather than the shared material assets.
            Material[] mats = skmrs[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                // The lookup uses the material's current shader name, so the shader is replaced by
                // the preloaded shader with that name when one exists.
                mats[j].shader = _GetShaderWithName(mats[j].shader.name);
            }

        }
    }
    public  void SetMeshRenderer(GameObject clone_pet_object, bool isSetObjActive)
    {
        MeshRenderer[] mrs = clone_pet_object.transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mrs.Length; i++)
        {
            if (isSetObjActive)
            {
                mrs[i].enabled = true;
                clone_pet_object.SetActive(true);
            }
            Material[] mats = mrs[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].shader = _GetShaderWithName(mats[j].shader.name);
            }
        }
    }
    public  void SetParticleSystemRenderer(GameObject clone_pet_object, bool isSetObjActive)
    {
        ParticleSystemRenderer[] psrs = clone_pet_object.transform.GetComponentsInChildren<ParticleSystemRenderer>();
        for (int i = 0; i < psrs.Length; i++)
        {
            if (isSetObjActive)
            {
                psrs[i].enabled = true;
                clone_pet_object.SetActive(true);
            }
            Material[] mats = psrs[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].shader = _GetShaderWithName(mats[j].shader.name);
            }
        }
    }

    public  void SetTrailRenderer(GameObject clone_pet_object, bool isSetObjActive)
    {
        TrailRenderer[] trailrenderers = clone_pet_object.transform.GetComponentsInChildren<TrailRenderer>();
        for (int i = 0; i < trailrenderers.Length; i++)
        {
            if (isSetObjActive)
            {
                trailrenderers[i].enabled = true;
                clone_pet_object.SetActive(true);
            }
            Material[] mats = trailrenderers[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].shader = _GetShaderWithName(mats[j].shader.name);
            }
        }
    }
    /// <summary>
    /// Runs the chosen passes in a fixed order: skinned, mesh, particle, then trail. Each pass
    /// searches the hierarchy again.
    /// </summary>
    public void SetRenderers(GameObject clone_pet_object, bool isSetObjActive, bool IsSetSKMr, bool IsSetMr, bool IsSetPSr, bool IsTr)
    {
        if (IsSetSKMr)
            SetSkinnedMeshRenderer(clone_pet_object, isSetObjActive);
        if (IsSetMr)
            SetMeshRenderer(clone_pet_object, isSetObjActive);
        if (IsSetPSr)
            SetParticleSystemRenderer(clone_pet_object, isSetObjActive);
        if (IsTr)
            SetTrailRenderer(clone_pet_object, isSetObjActive);
    }
    /// <summary>
    /// 更换一个物体底下所有Render的shader
    /// </summary>
    /// <param name="clone_pet_object"></param>
    public  void SetRenderer(GameObject clone_pet_object,bool isSetObjActive)
    {
        // Renderer is the base type, so this single pass covers the skinned, mesh, particle and
        // trail renderers that the separate methods handle.
        Renderer[] rs = clone_pet_object.transform.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rs.Length; i++)
        {
            if (isSetObjActive)
            {
                rs[i].enabled = true;
                clone_pet_object.SetActive(true);
            }
            Material[] mats = rs[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].shader = _GetShaderWithName(mats[j].shader.name);
            }
        }
    }

    public void PreLoadShaders(Shader[] shaderArr)
    {
        this.CustomShaders = shaderArr;
    }
}
