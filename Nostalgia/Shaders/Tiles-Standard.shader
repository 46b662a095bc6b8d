Shader "Nostalgia/Tiles-Standard"
{
	Properties
	{
		[HideInInspector] _Mode ("Rendering Mode", Float) = 0
		_MainTex ("Albedo", 2D) = "white" {}
		_Color ("Color", Color) = (1,1,1,1)
		_MetallicGlossMap ("Metallic", 2D) = "white" {}
		_Metallic ("Metallic", Range(0,1)) = 0
		_Glossiness ("Smoothness", Range(0,1)) = 0.5
		_BumpMap ("Normal Map", 2D) = "bump" {}
		_BumpScale ("Normal Scale", Float) = 1
		_DetailMask ("Detail Mask", 2D) = "white" {}
		_DetailMaskStrength ("Detail Mask Strength", Range(0,1)) = 1
		_EmissionMap ("Emission", 2D) = "white" {}
		_EmissionTint ("Emission Tint", Color) = (1,1,1,1)
		_EmissionIntensity ("Emission Intensity", Float) = 0
		[HideInInspector] _EmissionColor ("Emission Color", Color) = (0,0,0,1)
		_StencilComp ("Stencil Comparison", Float) = 0
		_Stencil ("Stencil ID", Float) = 0
		_StencilReadMask ("Stencil Read Mask", Float) = 255
		_StencilWriteMask ("Stencil Write Mask", Float) = 255
		_StencilOp ("Stencil Pass", Float) = 0
		_StencilFail ("Stencil Fail", Float) = 0
		_StencilZFail ("Stencil ZFail", Float) = 0
		_ColorMask ("Color Mask", Float) = 15
		_Cutoff ("Alpha Cutoff", Range(0,1)) = 0.5
		[MaterialToggle] PixelSnap ("Pixel Snap", Float) = 0
		[HideInInspector] _SrcBlend ("Src Blend", Float) = 1
		[HideInInspector] _DstBlend ("Dst Blend", Float) = 0
		[HideInInspector] _ZWrite ("ZWrite", Float) = 1
	}
	SubShader
	{
		Tags { "RenderType"="Opaque" }
		Cull Off
		Blend [_SrcBlend] [_DstBlend]
		ZWrite [_ZWrite]
		ColorMask [_ColorMask]
		Stencil { Ref [_Stencil] ReadMask [_StencilReadMask] WriteMask [_StencilWriteMask] Comp [_StencilComp] Pass [_StencilOp] Fail [_StencilFail] ZFail [_StencilZFail] }
		CGPROGRAM
		#pragma surface surf Standard vertex:vert keepalpha
		#pragma multi_compile _ PIXELSNAP_ON
		#pragma shader_feature _ALPHATEST_ON
		#pragma shader_feature _ALPHAPREMULTIPLY_ON
		#pragma shader_feature _NORMALMAP
		#pragma shader_feature _METALLICGLOSSMAP
		#pragma shader_feature _EMISSION
		sampler2D _MainTex, _MetallicGlossMap, _BumpMap, _EmissionMap;
		fixed4 _Color, _EmissionColor;
		half _Metallic, _Glossiness, _BumpScale, _Cutoff;
		struct Input { float2 uv_MainTex; fixed4 color : COLOR; };
		void vert (inout appdata_full v)
		{
			#ifdef PIXELSNAP_ON
			v.vertex = UnityPixelSnap(v.vertex);
			#endif
		}
		void surf (Input IN, inout SurfaceOutputStandard o)
		{
			fixed4 c = tex2D(_MainTex, IN.uv_MainTex) * _Color * IN.color;
			#ifdef _ALPHATEST_ON
			clip(c.a - _Cutoff);
			#endif
			#ifdef _ALPHAPREMULTIPLY_ON
			c.rgb *= c.a;
			#endif
			o.Albedo = c.rgb;
			o.Alpha = c.a;
			#ifdef _NORMALMAP
			o.Normal = UnpackScaleNormal(tex2D(_BumpMap, IN.uv_MainTex), _BumpScale);
			#endif
			#ifdef _METALLICGLOSSMAP
			fixed4 mg = tex2D(_MetallicGlossMap, IN.uv_MainTex);
			o.Metallic = mg.r;
			o.Smoothness = mg.a;
			#else
			o.Metallic = _Metallic;
			o.Smoothness = _Glossiness;
			#endif
			#ifdef _EMISSION
			o.Emission = tex2D(_EmissionMap, IN.uv_MainTex).rgb * _EmissionColor.rgb;
			#endif
		}
		ENDCG
	}
	CustomEditor "NostalgiaEditor.TilesStandardShaderGUI"
}
