#!/bin/bash
# Builds the launcher and runs it under Mono, each test in a folder of its own.
cd "$(dirname "$0")/.." && dotnet build src -o out -v q || exit 1
p=0 f=0 c=全视画布.exe k=$PWD/out/kernel32.so
ok() { if [ "$2" = "$3" ]; then p=$((p+1)); else f=$((f+1)); printf 'FAIL %s\ngot:  %s\nwant: %s\n' "$1" "$2" "$3"; fi; }
lay() { d=$(mktemp -d); cp out/EngineeringCanvasLauncher.exe $d; for s; do mkdir -p $d/$s; cp stubs/$c $d/$s; done; }
run() { (cd /; LD_PRELOAD=$k mono $d/EngineeringCanvasLauncher.exe "$@"; echo "rc=$?"); }

lay 程序组件/PortableSidebarTool PortableSidebarTool
ok start "$(run 'a"b' '' 'c d' '\\s\a\')" "dir: $d/程序组件/PortableSidebarTool
arg: [a\"b]
arg: []
arg: [c d]
arg: [\\\\s\\a\\]
QUANSHI_CANVAS_DISPLAY_NAME=工程画布
QUANSHI_CANVAS_FILES_ROOT=$d/项目文件
rc=0"

lay PortableSidebarTool
ok fallback "$(run | head -1)" "dir: $d/PortableSidebarTool"

printf '#!/bin/sh\nenv\n' > $d/PortableSidebarTool/$c
ok duplicate-env "$(FOO=1 foo=2 run | grep -ci -e '^foo=' -e '^rc=0')" 2

lay
for s in --startup-test --window-test; do
  ok "missing $s" "$(run $s)" rc=1
  ok "log $s" "$(grep -c "FileNotFoundException: 内置画布入口不存在" $d/启动错误.log)" 1
  rm $d/启动错误.log
done
echo "$p passed, $f failed"; [ $f = 0 ]
