#!/bin/bash
# Lays out the four programs as the launcher expects them: MPC.exe beside bll/MPC.BLL.exe,
# ui/MPC.UI.exe and remote/MPC.Remote.exe (the launcher's own paths).
# usage: ./layout.sh [output folder, default out]
set -e
cd "$(dirname "$0")"
out=$(realpath -m "${1:-out}")
pub="-c Release -r win-x64 --self-contained false"
dotnet publish 013_IXVOTRA/IXVOTRA.csproj $pub -o "$out"
dotnet publish 014_IXVOTRABLLNngService/MPC.BLL.csproj $pub -o "$out/bll"
dotnet publish 009_IXVOTRAUI/MPC.UI.csproj $pub -o "$out/ui"
dotnet build 012_IXVOTRARemote/MPC.Remote.csproj -c Release -o "$out/remote"
