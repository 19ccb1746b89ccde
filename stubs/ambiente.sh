# Sourced by the README's start commands (". stubs/ambiente.sh"): points Mono's registry key
# HKLM\SOFTWARE\ELDETEC Sistemas\Radar Empresarial (value Path) at a working copy of the sample
# installation stubs/instalacao, made in .radar/instalacao on first use (delete it to start over;
# RADAR_INSTALACAO chooses another folder), and sends EventLog entries to .radar/eventlog.
RADAR_RAIZ="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RADAR_INSTALACAO="${RADAR_INSTALACAO:-$RADAR_RAIZ/.radar/instalacao}"
if [ ! -d "$RADAR_INSTALACAO" ]; then
    mkdir -p "$(dirname "$RADAR_INSTALACAO")"
    cp -r "$RADAR_RAIZ/stubs/instalacao" "$RADAR_INSTALACAO"
fi
export MONO_REGISTRY_PATH="$RADAR_RAIZ/.radar/registro"
RADAR_CHAVE="$MONO_REGISTRY_PATH/LocalMachine/software/eldetec sistemas/radar empresarial"
mkdir -p "$RADAR_CHAVE"
printf '<values>\n<value name="Path" type="string">%s</value>\n</values>\n' "$RADAR_INSTALACAO" > "$RADAR_CHAVE/values.xml"
export MONO_EVENTLOG_TYPE="local:$RADAR_RAIZ/.radar/eventlog"
