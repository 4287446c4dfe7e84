/*
 * Holds one material's shader properties and turns them into a fixed binary record. Callers fill
 * the property maps through the Add methods, then call InitUsedProperty once to map the shader
 * name to a shader type, flags and texture slots. Write then emits the record using that state.
 * Write can also adjust flags and the shader type on the instance as it goes. The record's layout
 * branches on the shader type, so any reader must follow the same branches in the same order.
 */
using System;
using System.IO;
using System.Numerics;
using System.Collections.Generic;

using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    // マテリアル情報
    public class CHEOMaterial : ICloneable
    {
        /// <summary>
        /// Only the two names are stored here. The property maps start empty, and the shader type,
        /// flags and texture slots keep their default values until InitUsedProperty runs.
        /// </summary>
        public CHEOMaterial(string materialName, string shaderName)
        {
            m_ShaderName = shaderName;
            m_MaterialName = materialName;
        }
        /// <summary>
        /// MemberwiseClone is shallow, so a clone shares every property map with its source. A
        /// clone still gets its own copies of the scalar fields, vectors and texture slots, which
        /// are what InitUsedProperty and Write change.
        /// </summary>
        public object Clone() { return MemberwiseClone(); }

        /// <summary>
        /// This method and the Add methods below use Dictionary.Add, so adding a name that is
        /// already present throws ArgumentException. Values are never overwritten.
        /// </summary>
        public void AddColorProperty(string PropertyName, Vector4 PropertyValue)
        {
            m_ColorPropertyMap.Add(PropertyName, PropertyValue);
        }
        public void AddVectorProperty(string PropertyName, Vector4 PropertyValue)
        {
            m_VectorPropertyMap.Add(PropertyName, PropertyValue);
        }
        public void AddIntProperty(string PropertyName, int PropertyValue)
        {
            m_IntPropertyMap.Add(PropertyName, PropertyValue);
        }
        public void AddFloatProperty(string PropertyName, float PropertyValue)
        {
            m_FloatPropertyMap.Add(PropertyName, PropertyValue);
        }
        /// <summary>
        /// Of the keywords, only "_EMISSION" is read, by GetEmissionColor for the Standard type.
        /// </summary>
        public void AddShaderKeyward(string PropertyName, bool PropertyValue)
        {
            m_ShaderKeywardMap.Add(PropertyName, PropertyValue);
        }
        /// <summary>
        /// Scale and offset entries are keyed by the texture property name. InitUsedProperty reads
        /// only the entries for the main slot and the bump slot.
        /// </summary>
        public void AddTexScaleProperty(string PropertyName, Vector2 PropertyValue)
        {
            m_TexScalePropertyMap.Add(PropertyName, PropertyValue);
        }
        public void AddTexOffseProperty(string PropertyName, Vector2 PropertyValue)
        {
            m_TexOffsePropertyMap.Add(PropertyName, PropertyValue);
        }
        public void AddTexture(string PropertyName, CHEOTexture texture)
        {
            m_TextureMap.Add(PropertyName, texture);
        }
        /// <summary>
        /// Sets the shader type and the per-shader flags from the exact, case-sensitive shader
        /// name. It then fills texture slots 0 to 6 and the main and bump scale and offset from the
        /// maps. The maps are only read here. The scroller is kept for Write, and null means no
        /// scroll block.
        /// </summary>
        public void InitUsedProperty(IHEOUVScrollerComponent obreniaUVScroller)
        {
            m_HEOUVScroller = obreniaUVScroller;

            // Default slot names used by every shader. The Fur case replaces the bump slot's name.
            string mainTextureName = "_MainTex";
            string bumpMapName = "_BumpMap";
            string emissionMapName = "_EmissionMap";

            // An empty name means the shader has no such slot, and the lookups below skip it.
            string spcularMapName = "";
            string sphereAddMapName = "";
            string rimTextureName = "";
            string outlineWidthTextureName = "";

            // These flags are reset on every call, because the switch sets them only for the
            // shaders that need them. m_ColorPropertyName and m_BlendModePropertyName are not
            // reset here.
            m_ForceTransparent = false;
            m_ForceCutoff = false;
            m_DoubleSided = false;
            // Light scattering is on for every shader except VketChanUnlit, whose case derives it
            // from a float property.
            m_UseLightScattering = true;

            switch (m_ShaderName)
            {
                case "Standard":
                case "Standard (Specular setup)":
                    m_obreniaShaderType = EHEOShaderType.Standard;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = false;

                    spcularMapName = "_MetallicGlossMap";
                    break;
                case "VRM/MToon":
                    m_obreniaShaderType = EHEOShaderType.MToon;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    // MToon reads its blend mode from "_BlendMode". Every other shader keeps the
                    // default name held in m_BlendModePropertyName.
                    m_ColorPropertyName = "_Color";
                    m_BlendModePropertyName = "_BlendMode";

                    sphereAddMapName = "_SphereAdd";
                    rimTextureName = "_RimTexture";
                    outlineWidthTextureName = "_OutlineWidthTexture";
                    break;
                case "UnlitWF/WF_FakeFur_Transparent":
                case "arktoon/AlphaCutout":
                case "arktoon/_Extra/EmissiveFreak/AlphaCutout":
                    m_obreniaShaderType = EHEOShaderType.Standard;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    break;
                case "Autodesk Interactive":
                    m_obreniaShaderType = EHEOShaderType.AutodeskInteractive;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = false;

                    spcularMapName = "_SpecGlossMap";
                    break;
                case "UnityChanToonShader/Toon_DoubleShadeWithFeather":
                case "UnityChanToonShader/Toon_DoubleShadeWithFeather_TransClipping":
                case "UnityChanToonShader/NoOutline/ToonColor_DoubleShadeWithFeather":
                case "UnityChanToonShader/NoOutline/ToonColor_DoubleShadeWithFeather_Clipping":
                    m_obreniaShaderType = EHEOShaderType.UTS;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = false;
                    m_ColorPropertyName = "_BaseColor";
                    break;
                case "ALVERIX/WaterPlane":
                    m_obreniaShaderType = EHEOShaderType.WaterPlane;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    break;
                case "Unlit/Color":
                case "Mobile/Diffuse":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    break;
                case "Unlit/Texture":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    break;
                case "Unlit/Transparent":
                case "Unlit/Transparent Cutout":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    m_ForceTransparent = true;
                    break;
                case "HOTATE/FakeBloom":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = true;
                    m_UseVertexColor = true;
                    m_ColorPropertyName = "_col";
                    break;
                case "ALVERIX/VketChanUnlit":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    m_DoubleSided = false;

                    // A missing property turns scattering off. A value of 0.0 also turns it off,
                    // and any other value, such as 0.5 or -1, turns it on.
                    if(m_FloatPropertyMap.ContainsKey("_UseLightScattering"))
                    {
                        float usescattering = m_FloatPropertyMap["_UseLightScattering"];
                        m_UseLightScattering = (usescattering == 0.0f) ? false : true;
                    }
                    else{
                        m_UseLightScattering = false;
                    }
                    break;
                case "ALVERIX/VketChanDoubleSided":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    m_DoubleSided = true;
                    break;
                case "ALVERIX/VketChanDoubleSidedCutoff":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    m_ForceCutoff = true;
                    m_DoubleSided = true;
                    break;
                case "ALVERIX/VketChanDoubleSidedTransparent":
                    m_obreniaShaderType = EHEOShaderType.Unlit;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    m_DoubleSided = true;
                    m_ForceTransparent = true;
                    break;
                case "UnlitWF/WF_UnToon_Opaque":
                case "UnlitWF/UnToon_Mobile/WF_UnToon_Mobile_Transparent":
                case "UnlitWF/UnToon_Tessellation/WF_UnToon_Tess_Opaque":
                    // These UnlitWF flags are provisional. Write recomputes double sided, vertex
                    // color and material color from properties before it emits the record.
                    m_obreniaShaderType = EHEOShaderType.UnlitWF;
                    m_ColorPropertyName = "_Color";
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    m_ForceCutoff = false;
                    m_DoubleSided = false;
                    break;
                case "ALVERIX/Fur":
                    m_obreniaShaderType = EHEOShaderType.Fur;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    // Fur fills slot 1 from "_NoiseTex", so the "bump" scale and offset below are
                    // also read under that name.
                    bumpMapName = "_NoiseTex";
                    break;
                default:
                    // An unlisted shader name gets type None and writes no shader-specific block.
                    m_obreniaShaderType = EHEOShaderType.None;
                    m_UseMaterialColor = false;
                    m_UseVertexColor = false;
                    break;
            }

            // tex
            if(m_TextureMap.ContainsKey(mainTextureName))
            {
                // A slot whose property is absent keeps its current value, which is null on a
                // fresh instance.
                texture0 = m_TextureMap[mainTextureName];
            }
            if(m_TextureMap.ContainsKey(bumpMapName))
            {
                texture1 = m_TextureMap[bumpMapName];
            }
            if(m_TextureMap.ContainsKey(emissionMapName))
            {
                texture2 = m_TextureMap[emissionMapName];
            }

            // spcularMapName
            if(spcularMapName != "")
            {
                // This slot is filled from "_MetallicGlossMap" for Standard and from
                // "_SpecGlossMap" for AutodeskInteractive.
                if(m_TextureMap.ContainsKey(spcularMapName))
                {
                    texture3 = m_TextureMap[spcularMapName];
                }
            }

            // MToon
            if(sphereAddMapName != "")
            {
                // Slots 4 to 6 are filled only for MToon, whose case is the only one that sets
                // these names.
                if(m_TextureMap.ContainsKey(sphereAddMapName))
                {
                    texture4 = m_TextureMap[sphereAddMapName];
                }
            }
            if(rimTextureName != "")
            {
                if(m_TextureMap.ContainsKey(rimTextureName))
                {
                    texture5 = m_TextureMap[rimTextureName];
                }
            }
            if(outlineWidthTextureName != "")
            {
                if(m_TextureMap.ContainsKey(outlineWidthTextureName))
                {
                    texture6 = m_TextureMap[outlineWidthTextureName];
                }
            }

            
            // tex scale
            m_TextureScaleMain = (m_TexScalePropertyMap.ContainsKey(mainTextureName))? m_TexScalePropertyMap[mainTextureName]: new Vector2(0,0);
            // A missing scale or offset defaults to (0,0). A texture with no stored scale is
            // therefore written with a zero scale, not (1,1).
            m_TextureOffsetMain =(m_TexOffsePropertyMap.ContainsKey(mainTextureName))? m_TexOffsePropertyMap[mainTextureName]: new Vector2(0,0);

            // tex1 scale
            m_Texture1ScaleMain =(m_TexScalePropertyMap.ContainsKey(bumpMapName))? m_TexScalePropertyMap[bumpMapName] : new Vector2(0, 0);
            m_Texture1OffsetMain = (m_TexOffsePropertyMap.ContainsKey(bumpMapName))? m_TexOffsePropertyMap[bumpMapName] : new Vector2(0, 0);

        }
        /// <summary>
        /// Emits the name, the shader type, the blend mode, the cutoff, three flag bytes, two
        /// colors, texture indices, scale and offset, the scroll block, then the per-type
        /// parameters. For UnlitWF it first derives double sided from _CullMode == 0 and vertex
        /// color from a nonzero _UseVertexColor. It then rewrites the stored shader type to Unlit,
        /// so this recalculation happens only on the first call on an instance.
        /// </summary>
        internal void Write(BinaryWriter writer, CHEOTextureList obreniaTextureList)
        {
            // name
            writer.Write(m_MaterialName.ToCharArray());
            // BinaryWriter.Write(char[]) writes no length prefix, so this '\0' is what marks the
            // end of the name.
            writer.Write('\0');

            // shadertype
            if (m_obreniaShaderType == EHEOShaderType.UnlitWF)
            {
                // UnlitWF Param

                // doublesided
                m_DoubleSided = (m_IntPropertyMap.ContainsKey("_CullMode")) ? (m_IntPropertyMap["_CullMode"] == 0) : false;

                // usevertexColor
                m_UseVertexColor = (m_FloatPropertyMap.ContainsKey("_UseVertexColor")) ? (m_FloatPropertyMap["_UseVertexColor"] == 0) ? false : true : false;

                // usematerialColor
                if (m_ColorPropertyMap.ContainsKey("_Color"))
                {

                    // Any channel below 1 turns material color on. For example, (1,1,1,0.5) sets
                    // it, while an exact white (1,1,1,1) leaves the value set by InitUsedProperty.
                    Vector4 color = m_ColorPropertyMap["_Color"];
                    if (color.X < 1.0f || color.Y < 1.0f || color.Z < 1.0f || color.W < 1.0f)
                    {
                        m_UseMaterialColor = true;
                    }

                }

                // Unlitとして吐く
                m_obreniaShaderType = EHEOShaderType.Unlit;

            }
            else if (m_obreniaShaderType == EHEOShaderType.MToon)
            {
                // cullmode
                m_DoubleSided = (m_IntPropertyMap.ContainsKey("_CullMode")) ? (m_IntPropertyMap["_CullMode"] == 0) : false;
            }

            // obreniaShader
            writer.Write((int)m_obreniaShaderType);

            // blendMode
            writer.Write((int)GetBlendMode());

            // cutoff
            float cutoff = (m_FloatPropertyMap.ContainsKey("_Cutoff")) ? m_FloatPropertyMap["_Cutoff"] : 0.0f;
            // The cutoff is kept only in Cutout mode. Opaque, Fade and Transparent all write 0,
            // whatever _Cutoff holds.
            if (GetBlendMode() != EHEOBlendMode.Cutout)
            {
                cutoff = 0;
            }
            writer.Write(cutoff);


            // L/R両面描画
            writer.Write((byte)(m_DoubleSided ? 1 : 0));

            // 体積感(Light Scattering)描画有無
            writer.Write((byte)(m_UseLightScattering ? 1 : 0));

            // 頂点カラー使用有無
            writer.Write((byte)(m_UseVertexColor ? 1 : 0));

            // 色
            Vector4 color0;
            // When a shader names its own color property, the color is read directly and
            // m_UseMaterialColor is ignored. The property must then exist, or the lookup throws
            // KeyNotFoundException.
            if(m_ColorPropertyName != "")
            {
                color0 = m_ColorPropertyMap[m_ColorPropertyName];
            }
            else
            {
                // If the material color is not used, or "_Color" is missing, opaque white is
                // written.
                color0 = (m_UseMaterialColor && m_ColorPropertyMap.ContainsKey("_Color")) ? m_ColorPropertyMap["_Color"] : new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            }
            WriteColor(writer, color0);

            // 色2
            Vector4 color2 = GetEmissionColor(m_obreniaShaderType);
            // The emission color is chosen with the type as it stands now, so a converted UnlitWF
            // material is treated as Unlit here.
            WriteColor(writer, color2);

            // テクスチャ
            writer.Write(obreniaTextureList.GetIndex(texture0));
            // Slots 0 to 2 are written for every shader type. The extra slots that follow depend
            // on the type.
            writer.Write(obreniaTextureList.GetIndex(texture1));
            writer.Write(obreniaTextureList.GetIndex(texture2));

            // Slot 3 appears only for Standard and AutodeskInteractive, and slots 4 to 6 only for
            // MToon. The record length therefore varies with the type.
            if ((m_obreniaShaderType == EHEOShaderType.AutodeskInteractive) || (m_obreniaShaderType == EHEOShaderType.Standard))
            {
                writer.Write(obreniaTextureList.GetIndex(texture3));
            }
            if (m_obreniaShaderType == EHEOShaderType.MToon)
            {
                writer.Write(obreniaTextureList.GetIndex(texture4));
                writer.Write(obreniaTextureList.GetIndex(texture5));
                writer.Write(obreniaTextureList.GetIndex(texture6));
            }

            // テクスチャスケール
            writer.Write(m_TextureScaleMain.X);
            writer.Write(m_TextureScaleMain.Y);

            // テクスチャオフセット
            writer.Write(m_TextureOffsetMain.X);
            writer.Write(m_TextureOffsetMain.Y);

            // テクスチャスケール1
            writer.Write(m_Texture1ScaleMain.X);
            writer.Write(m_Texture1ScaleMain.Y);

            // テクスチャオフセット1
            writer.Write(m_Texture1OffsetMain.X);
            writer.Write(m_Texture1OffsetMain.Y);

            // scroll
            if(m_HEOUVScroller != null)
            {
                // The int flag 1 announces the scroll block. The block holds wait time, scroll
                // time, a step count and that many X/Y float pairs.
                writer.Write(1);

                writer.Write(m_HEOUVScroller.m_WaitTime);
                writer.Write(m_HEOUVScroller.m_ScrollTime);

                writer.Write(m_HEOUVScroller.m_StepUVList.Count);
                foreach(System.Numerics.Vector2 stepUV in m_HEOUVScroller.m_StepUVList)
                {
                    writer.Write(stepUV.X);
                    writer.Write(stepUV.Y);
                }
            }
            else
            {
                // A lone int 0 replaces the whole scroll block when no scroller was given.
                writer.Write(0);
            }

            // シェーダーTYPE毎のパラメーター
            switch (m_obreniaShaderType)
            {
                // Standard and AutodeskInteractive write two floats: metallic, then a gloss value.
                // Each falls back to 0 when its property is missing.
                case EHEOShaderType.Standard:
                case EHEOShaderType.AutodeskInteractive:
                    {
                        // _Metallic
                        if (m_FloatPropertyMap.ContainsKey("_Metallic"))
                        {
                            writer.Write(m_FloatPropertyMap["_Metallic"]);
                        }
                        else
                        {
                            writer.Write(0.0f);
                        }

                        // _GlossMapScale
                        if (texture3 != null)
                        {
                            // With a gloss texture in slot 3 the gloss value is the map scale.
                            // Without one it is the plain _Glossiness.
                            if (m_FloatPropertyMap.ContainsKey("_GlossMapScale"))
                            {
                                writer.Write(m_FloatPropertyMap["_GlossMapScale"]);
                            }
                            else
                            {
                                writer.Write(0.0f);
                            }
                        }
                        else{
                            if (m_FloatPropertyMap.ContainsKey("_Glossiness"))
                            {
                                writer.Write(m_FloatPropertyMap["_Glossiness"]);
                            }
                            else
                            {
                                writer.Write(0.0f);
                            }
                        }
                    }
                    break;
                // MToon requires every shade, rim and outline property used below. A missing one
                // throws KeyNotFoundException partway through, leaving a partial record in the
                // stream.
                case EHEOShaderType.MToon:
                    // Shade
                    writer.Write(m_FloatPropertyMap["_ShadeShift"]);
                    writer.Write(m_FloatPropertyMap["_ShadeToony"]);

                    // Rim
                    WriteColor(writer, m_ColorPropertyMap["_RimColor"]);
                    writer.Write(m_FloatPropertyMap["_RimLightingMix"]);
                    writer.Write(m_FloatPropertyMap["_RimFresnelPower"]);
                    writer.Write(m_FloatPropertyMap["_RimLift"]);

                    // Outline
                    EHEOOutlineWidthType outlineType = GetOutlineMode();
                    // The outline mode comes from _OutlineWidthMode and is written as an int.
                    writer.Write((int)outlineType);
                    WriteColor(writer, m_ColorPropertyMap["_OutlineColor"]);
                    writer.Write(m_FloatPropertyMap["_OutlineWidth"]);

                    // UVAnimation
                    float speedX = (m_FloatPropertyMap.ContainsKey("_UvAnimScrollX"))? m_FloatPropertyMap["_UvAnimScrollX"] : 0;
                    float speedY = (m_FloatPropertyMap.ContainsKey("_UvAnimScrollY"))? m_FloatPropertyMap["_UvAnimScrollY"] : 0;
                    // Any nonzero speed enables the UV animation block. For example, speedX 0.5
                    // with speedY 0 writes 1, 0.0f, 1.0f, 1, 0.5f, 0.0f, while both speeds at zero
                    // write only the int 0.
                    if(speedX != 0 || speedY != 0)
                    {
                        writer.Write(1);

                        // _UvAnimContinuous
                        writer.Write(0.0f);
                        // _UvAnimPerSecond
                        writer.Write(1.0f);

                        // scroll
                        writer.Write(1);
                        writer.Write(speedX);
                        writer.Write(speedY);
                    }
                    else
                    {
                        writer.Write(0);
                    }
                    break;
                // UTS writes two shade colors with their step and feather values, then the outline
                // width and color. Every one of these properties must exist.
                case EHEOShaderType.UTS:
                    // 1st_ShadeColor
                    WriteColor(writer, m_ColorPropertyMap["_1st_ShadeColor"]);

                    // BaseColor_Step
                    writer.Write(m_FloatPropertyMap["_BaseColor_Step"]);

                    // BaseShade_Feather
                    writer.Write(m_FloatPropertyMap["_BaseShade_Feather"]);

                    // 2nd_ShadeColor
                    WriteColor(writer, m_ColorPropertyMap["_2nd_ShadeColor"]);

                    // ShadeColor_Step
                    writer.Write(m_FloatPropertyMap["_ShadeColor_Step"]);

                    // 1st2nd_Shades_Feather
                    writer.Write(m_FloatPropertyMap["_1st2nd_Shades_Feather"]);

                    // _Outline_Width
                    writer.Write(m_FloatPropertyMap["_Outline_Width"]);

                    // _Outline_Color
                    WriteColor(writer, m_ColorPropertyMap["_Outline_Color"]);
                    break;
                // WaterPlane needs both colors and all five floats. The lookups do not fall back
                // to defaults.
                case EHEOShaderType.WaterPlane:
                    // _AddColor
                    WriteColor(writer, m_ColorPropertyMap["_AddColor"]);

                    // _SpecuColor
                    WriteColor(writer, m_ColorPropertyMap["_SpecuColor"]);

                    // _SpecPower
                    writer.Write(m_FloatPropertyMap["_SpecPower"]);

                    // _WaveMagX
                    writer.Write(m_FloatPropertyMap["_WaveMagX"]);

                    // _WaveMagY
                    writer.Write(m_FloatPropertyMap["_WaveMagY"]);

                    // _WaveSpeed
                    writer.Write(m_FloatPropertyMap["_WaveSpeed"]);

                    // _WaveSize
                    writer.Write(m_FloatPropertyMap["_WaveSize"]);
                    break;
                // _NumofLayer is read from the int map, not the float map, so it must have been
                // added with AddIntProperty.
                case EHEOShaderType.Fur:
                    // _FurLength
                    writer.Write(m_FloatPropertyMap["_FurLength"]);

                    // _NumofLayer
                    writer.Write(m_IntPropertyMap["_NumofLayer"]);
                    break;
                // Unlit and None add no per-type parameters.
                default:
                    break;
            }


        }

        /// <summary>
        /// Writes X, Y, Z, W as four floats, 16 bytes per color.
        /// </summary>
        private void WriteColor(BinaryWriter writer, Vector4 color)
        {
            writer.Write(color.X);
            writer.Write(color.Y);
            writer.Write(color.Z);
            writer.Write(color.W);
        }
        /// <summary>
        /// For Standard, a present "_EmissionColor" is returned only when the "_EMISSION" keyword
        /// is true. For MToon it is returned whenever it is present. Every other case falls back to
        /// "_Emission", or to transparent black if that is missing.
        /// </summary>
        private Vector4 GetEmissionColor(EHEOShaderType ShaderType)
        {
            if (ShaderType == EHEOShaderType.Standard)
            {
                if (m_ColorPropertyMap.ContainsKey("_EmissionColor"))
                {
                    if (m_ShaderKeywardMap.ContainsKey("_EMISSION"))
                    {
                        if (m_ShaderKeywardMap["_EMISSION"] == true)
                        {
                            return m_ColorPropertyMap["_EmissionColor"];
                        }
                    }
                    // For Standard with "_EmissionColor" present but the keyword absent or false,
                    // the result is zero and "_Emission" is not consulted.
                    return new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
                }
            }
            else if (ShaderType == EHEOShaderType.MToon)
            {
                if (m_ColorPropertyMap.ContainsKey("_EmissionColor"))
                {
                    return m_ColorPropertyMap["_EmissionColor"];
                }
            }

            if (m_ColorPropertyMap.ContainsKey("_Emission"))
            {
                return m_ColorPropertyMap["_Emission"];
            }
            return new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Forced transparency wins over forced cutoff, and both win over the material's blend
        /// property. Write calls this twice, and the result is the same each time because nothing
        /// in between changes these inputs.
        /// </summary>
        private EHEOBlendMode GetBlendMode()
        {
            if (m_ForceTransparent)
            {
                return EHEOBlendMode.Transparent;
            }
            if (m_ForceCutoff)
            {
                return EHEOBlendMode.Cutout;
            }

            if (m_FloatPropertyMap.ContainsKey(m_BlendModePropertyName) == false)
            {
                return EHEOBlendMode.Opaque;
            }
            // The float is truncated by the cast. For example, 1.0 gives Cutout, 2.9 gives 2 and
            // so Fade, and 4 or -1 reach the default case.
            int mode = (int)m_FloatPropertyMap[m_BlendModePropertyName];
            switch (mode)
            {
                case 0:
                    return EHEOBlendMode.Opaque;
                case 1:
                    return EHEOBlendMode.Cutout;
                case 2:
                    return EHEOBlendMode.Fade;
                case 3:
                    return EHEOBlendMode.Transparent;
                default:
                    // Debug.Assert fires only in builds with DEBUG defined. Otherwise an unknown
                    // mode quietly becomes Opaque.
                    System.Diagnostics.Debug.Assert(false); // ここには来ない
                    break;
            }
            return EHEOBlendMode.Opaque;
        }

        /// <summary>
        /// A missing _OutlineWidthMode means no outline. Values are truncated to int as in
        /// GetBlendMode, and an unknown value becomes None.
        /// </summary>
        private EHEOOutlineWidthType GetOutlineMode()
        {
            if (m_FloatPropertyMap.ContainsKey("_OutlineWidthMode") == false)
            {
                return EHEOOutlineWidthType.None;
            }
            int mode = (int)m_FloatPropertyMap["_OutlineWidthMode"];
            switch (mode)
            {
                case 0:
                    return EHEOOutlineWidthType.None;
                case 1:
                    return EHEOOutlineWidthType.WorldCoordinate;
                case 2:
                    return EHEOOutlineWidthType.ScreenCoordinate;
                default:
                    System.Diagnostics.Debug.Assert(false); // ここには来ない
                    break;
            }
            return EHEOOutlineWidthType.None;
        }

        /// <summary>
        /// The maps hold raw properties by name, with case-sensitive string keys. InitUsedProperty
        /// and Write only read them, which matters because clones share them.
        /// </summary>
        internal string m_ShaderName { get; set; } = "";
        internal IDictionary<string, Vector4> m_ColorPropertyMap { get; private set; } = new Dictionary<string, Vector4>();
        internal IDictionary<string, Vector4> m_VectorPropertyMap { get; private set; } = new Dictionary<string, Vector4>();
        internal IDictionary<string, int> m_IntPropertyMap { get; private set; } = new Dictionary<string, int>();
        internal IDictionary<string, float> m_FloatPropertyMap { get; private set; } = new Dictionary<string, float>();
        internal IDictionary<string, bool> m_ShaderKeywardMap { get; private set; } = new Dictionary<string, bool>();
        internal IDictionary<string, Vector2> m_TexScalePropertyMap { get; private set; } = new Dictionary<string, Vector2>();
        internal IDictionary<string, Vector2> m_TexOffsePropertyMap { get; private set; } = new Dictionary<string, Vector2>();
        internal IDictionary<string, CHEOTexture> m_TextureMap { get; private set; } = new Dictionary<string, CHEOTexture>();

        string m_MaterialName = "";
        /// <summary>
        /// Set by InitUsedProperty. Write may change UnlitWF to Unlit.
        /// </summary>
        EHEOShaderType m_obreniaShaderType { get; set; }

        bool m_UseMaterialColor { get; set; }
        bool m_UseVertexColor { get; set; }
        bool m_ForceTransparent { get; set; }
        bool m_ForceCutoff { get; set; }

        private IHEOUVScrollerComponent m_HEOUVScroller;

        bool m_DoubleSided { get; set; }
        bool m_UseLightScattering { get; set; }

        /// <summary>
        /// Scale and offset for the main texture and for the bump slot, set by InitUsedProperty and
        /// written in that order by Write.
        /// </summary>
        Vector2 m_TextureScaleMain;
        Vector2 m_TextureOffsetMain;
        Vector2 m_Texture1ScaleMain;
        Vector2 m_Texture1OffsetMain;

        // Shaderによって特殊なもの
        string m_ColorPropertyName { get; set; } = "";
        /// <summary>
        /// Only MToon changes this, to "_BlendMode". If the named property is missing, GetBlendMode
        /// returns Opaque.
        /// </summary>
        string m_BlendModePropertyName { get; set; } = "_Mode";


        /// <summary>
        /// Texture slots filled by InitUsedProperty. A null slot is passed to the texture list as
        /// is when its index is written.
        /// </summary>
        internal CHEOTexture texture0 { get; private set; }
        internal CHEOTexture texture1 { get; private set; }
        internal CHEOTexture texture2 { get; private set; }

        // Standard時の _MetallicGlossMap / AutodeskInteractive時の _SpecGlossMap
        internal CHEOTexture texture3 { get; private set; }

        // MToon Param
        internal CHEOTexture texture4 { get; private set; }
        internal CHEOTexture texture5 { get; private set; }
        internal CHEOTexture texture6 { get; private set; }
    }
}
