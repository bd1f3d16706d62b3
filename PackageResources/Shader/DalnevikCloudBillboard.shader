Shader "Hidden/DalnevikCloudBillboard"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _SrcBlend ("Src Blend", Float) = 1
        _DstBlend ("Dst Blend", Float) = 0
        _CullMode ("Cull Mode", Float) = 2
        _TestMode ("ZTest", Float) = 4
        _ZWrite ("ZWrite", Float) = 1
        _LookAtCamera ("Look At Camera", Int) = 0
    }
    SubShader
    {
        Tags { "RenderType"="Transparent" }
        Pass { }
    }
}
