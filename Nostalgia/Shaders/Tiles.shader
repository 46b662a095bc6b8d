Shader "Nostalgia/Tiles"
{
	Properties
	{
		_MainTex ("Tiles", 2D) = "white" {}
		_Color ("Tint", Color) = (1,1,1,1)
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
	}
	SubShader
	{
		Tags { "Queue"="Transparent" "RenderType"="Transparent" "IgnoreProjector"="True" }
		Cull Off ZWrite Off Lighting Off
		Blend One OneMinusSrcAlpha
		ColorMask [_ColorMask]
		Stencil { Ref [_Stencil] ReadMask [_StencilReadMask] WriteMask [_StencilWriteMask] Comp [_StencilComp] Pass [_StencilOp] Fail [_StencilFail] ZFail [_StencilZFail] }
		Pass
		{
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			#pragma multi_compile _ PIXELSNAP_ON
			#pragma shader_feature _ALPHATEST_ON
			#include "UnityCG.cginc"
			sampler2D _MainTex;
			fixed4 _Color;
			fixed _Cutoff;
			struct v2f { float4 pos : SV_POSITION; fixed4 color : COLOR; float2 uv : TEXCOORD0; };
			v2f vert (appdata_full v)
			{
				v2f o;
				o.pos = UnityObjectToClipPos(v.vertex);
				#ifdef PIXELSNAP_ON
				o.pos = UnityPixelSnap(o.pos);
				#endif
				o.color = v.color * _Color;
				o.uv = v.texcoord.xy;
				return o;
			}
			fixed4 frag (v2f i) : SV_Target
			{
				fixed4 c = tex2D(_MainTex, i.uv) * i.color;
				#ifdef _ALPHATEST_ON
				clip(c.a - _Cutoff);
				#endif
				c.rgb *= c.a;
				return c;
			}
			ENDCG
		}
	}
	CustomEditor "NostalgiaEditor.TilesDefaultShaderGUI"
}
