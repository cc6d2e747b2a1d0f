#!/usr/bin/env bash
# Compila, arranca todo con ./iniciar.sh, pasa las pruebas de tests/ bajo Mono y lo detiene.
set -euo pipefail
raiz=$(cd "$(dirname "$0")" && pwd)
cd "$raiz"
export MONO_IOMAP=all
trap '"$raiz/detener.sh"' EXIT

./iniciar.sh
dotnet build tests/Chat_V2.Tests/Chat_V2.Tests.csproj -nologo -v q
paquetes=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
estado=0
mono "$paquetes/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/Chat_V2.Tests/bin/Debug/net48/Chat_V2.Tests.dll -noshadow -xml .run/pruebas.xml || estado=$?

# Resumen en una línea: "pruebas: N passed, N failed".
aprobadas=$(grep -o ' passed="[0-9]*"' .run/pruebas.xml | head -n 1 | tr -dc '0-9')
fallidas=$(grep -o ' failed="[0-9]*"' .run/pruebas.xml | head -n 1 | tr -dc '0-9')
echo "pruebas: ${aprobadas:-0} passed, ${fallidas:-0} failed"
exit $estado
