// Source of SaturationLuminanceShader.ps (ps_2_0 tokens, written out by hand).
// c0.x: saturation (0 grey, 1 unchanged), c1.x: luminance gain; BT.709 luma weights.
ps_2_0
def c2, 0.2126, 0.7152, 0.0722, 0
dcl t0.xy
dcl_2d s0
texld r0, t0, s0
dp3 r1.x, r0, c2
lrp r2.xyz, c0.x, r0, r1.x
mul r2.xyz, r2, c1.x
min r2.xyz, r2, r0.w
mov r2.w, r0.w
mov oC0, r2
